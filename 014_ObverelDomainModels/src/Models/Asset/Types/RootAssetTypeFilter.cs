/*
 * Binds the generic root filter to asset type criteria and asset type sort options.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Asset.Types;

public class RootAssetTypeFilter : AdvancedRootFilter<AssetTypeFilter, AssetTypeSortOptions>
{
}
