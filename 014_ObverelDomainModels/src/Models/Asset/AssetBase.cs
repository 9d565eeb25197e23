/*
 * Holds the asset fields shared with derived models such as ViewAsset.
 */
namespace Obverel.Domain.Models.Asset;

public class AssetBase
{
    public string? Name { get; set; }
    public string? InventoryNbr { get; set; }
    public bool IsActive { get; set; }
}
