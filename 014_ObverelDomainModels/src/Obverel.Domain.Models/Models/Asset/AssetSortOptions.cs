/*
 * Sort keys for asset searches. Each related entity (type, location, assigned user, organization,
 * department, creator and modifier) has an Id and a Name key, and the user entities also have Iid.
 */
namespace Obverel.Domain.Models.Asset;

public enum AssetSortOptions
{
    Id,
    Name,
    TypeId,
    TypeName,
    InventoryNbr,
    AssetLocationId,
    AssetLocationName,
    AssignedUserId,
    AssignedUserIid,
    AssignedUserName,
    IsDefault,
    OrganizationId,
    OrganizationName,
    DepartmentId,
    DepartmentName,
    ModifiedDate,
    CreatedDate,
    CreatedByUserId,
    CreatedByUserIid,
    ModifiedByUserName,
    ModifiedByUserId,
    ModifiedByUserIid,
    CreatedByUserName,
    IsActive
}
