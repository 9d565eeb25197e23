/*
 * Sort keys for classes, numbered by declaration order, so Iid rather than Id is zero and the
 * default.
 */
namespace Obverel.Domain.Models.Classes
{
    public enum ClassSortOptions
    {
        Iid,
        Id,
        Name,
        DisplayOrder,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
        IsActive
    }
}
