/*
 * Declares a paged search of asset types driven by a root filter.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset.Types;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;

public interface IAssetTypeRepository
{
    Task<Paged<ViewAssetType>> Search(RootAssetTypeFilter rootFilter);
}
