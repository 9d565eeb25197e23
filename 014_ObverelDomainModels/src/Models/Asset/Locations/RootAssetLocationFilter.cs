/*
 * Binds the generic root filter to asset location criteria and asset location sort options.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Asset.Locations;

public class RootAssetLocationFilter : AdvancedRootFilter<AssetLocationFilter, AssetLocationSortOptions>
{
}
