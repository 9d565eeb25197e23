/*
 * Members take numbers 0 to 10 by position, so moving one renumbers every member after it, not
 * just itself.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Departments
{
    public enum DepartmentSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        IsActive,
        IsInternal,
        CreatedBy,
        CreatedByUserIid,
        CreatedDate,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate
    }
}
