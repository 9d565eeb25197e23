/*
 * Declares a paged search over asset types, taking a root type filter and the initiating user's
 * ids.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Types;

namespace Obverel.Domain.Business.Assets.Type.Interfaces {
    public interface IAssetTypeInteractor {
        Task<PagedServiceLayerResponse<ViewAssetType>> Search(RootAssetTypeFilter rootFilter, IUserIds initiatingUser);
    }
}
