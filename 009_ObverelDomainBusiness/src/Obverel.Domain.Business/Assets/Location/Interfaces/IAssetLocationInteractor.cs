/*
 * Declares a paged search over asset locations, driven by a root location filter and tied to the
 * initiating user's ids.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Locations;

namespace Obverel.Domain.Business.Assets.Location.Interfaces {
    public interface IAssetLocationInteractor {
        Task<PagedServiceLayerResponse<ViewAssetLocation>> Search(RootAssetLocationFilter rootFilter, IUserIds initiatingUser);
    }
}
