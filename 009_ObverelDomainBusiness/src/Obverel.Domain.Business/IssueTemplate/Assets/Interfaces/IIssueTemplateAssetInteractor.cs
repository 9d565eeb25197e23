/*
 * Declares two paged asset searches under an advanced filter and sort, both scoped by the
 * initiating user. SearchAll takes an optional context issue, while Search requires one.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
namespace Obverel.Domain.Business.IssueTemplate.Assets.Interfaces;

public interface IIssueTemplateAssetInteractor
{
    Task<PagedServiceLayerResponse<ViewAsset>> SearchAll(
        AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter,
        IUserIds initiatingUser,
        int? contextIssue);

    Task<PagedServiceLayerResponse<ViewAsset>> Search(
        AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter,
        IUserIds initiatingUser,
        int contextIssue);
}
