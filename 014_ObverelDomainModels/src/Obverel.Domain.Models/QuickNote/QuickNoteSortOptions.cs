/*
 * Quick note sort fields, numbered from 0 in declaration order; IsShared is 9 and Type 10.
 */
namespace Obverel.Domain.Models.QuickNote
{
    public enum QuickNoteSortOptions
    {
        Id,
        Name,
        Snippet,
        OwnerId,
        OwnerName,
        ModifiedBy,
        ModifiedByName,
        ModifiedDate,
        CreatedDate,
        IsShared,
        Type
    }
}
