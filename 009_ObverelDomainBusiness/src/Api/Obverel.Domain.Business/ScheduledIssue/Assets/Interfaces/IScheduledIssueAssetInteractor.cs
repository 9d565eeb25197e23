/*
 * Declares asset searches for the initiating user tied to an issue: SearchAll accepts a nullable
 * context issue while Search requires one, and both return paged ViewAsset results.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ScheduledIssue.Assets.Interfaces
{
    public interface IScheduledIssueAssetInteractor
    {
        Task<PagedServiceLayerResponse<ViewAsset>> SearchAll(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int? contextIssue);

        Task<PagedServiceLayerResponse<ViewAsset>> Search(AdvancedRootFilter<AssetFilter, AssetSortOptions> assetFilter, IUserIds initiatingUser, int contextIssue);
    }
}
