/*
 * Two empty classes, each binding the generic root filter to asset filters and asset sort options.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Asset;

public class AdvancedAssetRootFilter : AdvancedRootFilter<AssetFilter, AssetSortOptions>
{
}


public class RootAssetFilter : AdvancedRootFilter<AssetFilter, AssetSortOptions>
{
}
