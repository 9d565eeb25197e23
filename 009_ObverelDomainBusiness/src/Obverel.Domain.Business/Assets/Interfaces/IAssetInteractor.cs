/*
 * Declares asset operations, each taking the calling user's ids: a permission check for adding
 * value lists, an audit summary, and a filtered, sorted, paged asset search.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.AssetManagement;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business.Assets.Interfaces {
    public interface IAssetInteractor {
        Task<bool> DoesUserHavePermissionToAddValueLists(IUserIds user);
        Task<ServiceLayerResponse<AuditSummary>> GetAuditSummary(IUserIds initiatingUser);
        /// <summary>
        /// The filter pairs asset filter criteria with asset sort options, and results come back as
        /// a paged response of view models.
        /// </summary>
        Task<PagedServiceLayerResponse<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser);
    }
}
