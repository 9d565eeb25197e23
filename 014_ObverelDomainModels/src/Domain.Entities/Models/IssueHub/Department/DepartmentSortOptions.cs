/*
 * Sort keys for departments, numbered implicitly from Id at zero, so reordering members changes
 * the numbers of later ones.
 */
namespace Obverel.Domain.Models.Department
{
    public enum DepartmentSortOptions
    {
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
