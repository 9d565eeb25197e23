/*
 * Provides asset searches tied to issues, with the same filter and paged result types as the issue
 * template asset searches, plus one write that links assets to an issue.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;

public interface IIssueAssetRepository
{
    Task<Paged<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> filter, ContextUser contextUser, int? contextIssueNumber);

    Task<Paged<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> filter, int contextIssueNumber);

    /// <summary>
    /// Takes the asset ids as a sequence, and the signature sets no rule for an empty or repeated
    /// id.
    /// </summary>
    Task AddAssetsToIssue(int issueNumber, IEnumerable<int> assetIds);
}
