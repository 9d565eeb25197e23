/*
 * Sort keys for asset types, including display order and the creating and modifying users.
 */
namespace Obverel.Domain.Models.Asset.Types;

public enum AssetTypeSortOptions
{
    Iid,
    Id,
    Name,
    IncludePcFields,
    DisplayOrder,
    CreatedByIid,
    CreatedById,
    CreatedByName,
    CreatedDate,
    ModifiedByIid,
    ModifiedById,
    ModifiedByName,
    ModifiedDate
}
