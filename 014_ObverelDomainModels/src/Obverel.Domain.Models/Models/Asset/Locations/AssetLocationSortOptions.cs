/*
 * Sort keys for asset locations, covering the location and its creating and modifying users.
 */
namespace Obverel.Domain.Models.Asset.Locations;

public enum AssetLocationSortOptions
{
    Iid,
    Id,
    Name,
    CreatedByIid,
    CreatedById,
    CreatedByName,
    CreatedDate,
    ModifiedByIid,
    ModifiedById,
    ModifiedByName,
    ModifiedDate
}
