/*
 * Priority sort fields, numbered from 0 in declaration order; ModifiedDate is 9.
 */
namespace Obverel.Domain.Models.Priorities
{
    public enum PrioritySortOptions
    {
        Id,
        Iid,
        Name,
        DisplayOrder,
        Message,
        Color,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate
    }
}
