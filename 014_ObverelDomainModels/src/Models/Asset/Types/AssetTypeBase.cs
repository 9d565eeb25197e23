/*
 * Editable asset type fields; DisplayOrder is a double, which AssetTypeFilter matches with a
 * FloatFilter.
 */
namespace Obverel.Domain.Models.Asset.Types;

public class AssetTypeBase
{
    public string? Name { get; set; }
    public bool IncludePcFields { get; set; }
    public double DisplayOrder { get; set; }
}
