using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.DataAccess.Repository.SavedSearch.Assets.Interfaces;

/// <summary>
/// Contains search methods used only for the Saved Search feature within Assets.
/// `ExtendedSavedSearchAssetRepository` has methods for Saved Search that are used outside of Assets (for Issues).
/// </summary>
public interface ISavedSearchAssetRepository
{
    /// <summary>
    /// Performs a saved search with the given filter.
    /// Filter is extended from AdvancedRootFilter to have a unique conditions list (on purpose only for External users).
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="contextUser"></param>
    /// <param name="contextIssueNumber"></param>
    /// <returns></returns>
    Task<Paged<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> filter, ContextUser contextUser,
        int? contextIssueNumber);

    /// <summary>
    /// Performs a saved search within a given Issue with the given filter.
    /// Filter is extended from AdvancedRootFilter to have a unique conditions list (on purpose only for External users).
    /// </summary>
    /// <param name="filter"></param>
    /// <param name="contextIssueNumber"></param>
    /// <returns></returns>
    Task<Paged<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> filter, int contextIssueNumber);
}
