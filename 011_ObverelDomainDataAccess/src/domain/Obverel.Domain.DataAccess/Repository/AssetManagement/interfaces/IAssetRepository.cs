/*
 * Declares asset queries: a paged advanced-filter search scoped by the calling ContextUser, and
 * existence checks by int id for one asset or many.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Visibility;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;

public interface IAssetRepository
{
    Task<Paged<ViewAsset>> Search(AdvancedRootFilter<AssetFilter,AssetSortOptions> filter, ContextUser contextUser);
    Task<bool> DoesExist(int id);
    Task<bool> DoAllExist(IEnumerable<int> ids);
}
