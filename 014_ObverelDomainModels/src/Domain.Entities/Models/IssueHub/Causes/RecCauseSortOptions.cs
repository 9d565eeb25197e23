/*
 * Sort keys for causes; members have no explicit values, so they are numbered in declaration order
 * from Id at zero.
 */
namespace Obverel.Domain.Models.Causes
{
    public enum CauseSortOptions
    {
        Id,
        Iid,
        Name,
        DisplayOrder,
        CreatedBy,
        CreatedByUserIid,
        CreatedDate,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate,
        ModifiedDateOrCreatedDate
    }
}
