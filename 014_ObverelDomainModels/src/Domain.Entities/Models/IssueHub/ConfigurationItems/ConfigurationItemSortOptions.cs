/*
 * Sort keys for configuration items, numbered by position, so inserting a member shifts the value
 * of every later one.
 */
namespace Obverel.Domain.Models.ConfigurationItems
{
    public enum ConfigurationItemSortOptions
    {
        Id,
        Iid,
        Name,
        Type,
        IsActive,
        Description,
        ModifiedByUserId,
        ModifiedDate,
        ModifiedByUserIid
    }
}
