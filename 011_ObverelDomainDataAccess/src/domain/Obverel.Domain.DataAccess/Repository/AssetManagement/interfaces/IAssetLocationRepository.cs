/*
 * Declares a paged search of asset locations driven by a root filter.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Locations;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;

public interface IAssetLocationRepository
{
    Task<Paged<ViewAssetLocation>> Search(RootAssetLocationFilter rootFilter);
}
