/*
 * Holds the location name that ViewAssetLocation extends; Name starts null at construction, so
 * callers must set it.
 */
namespace Obverel.Domain.Models.Asset.Locations;

public class AssetLocationBase
{
    public string Name { get; set; } = null!;
}
