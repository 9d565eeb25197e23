/*
 * Sort keys for substatuses; Id is the zero default value.
 */
namespace Obverel.Domain.Models.Substatuses;

public enum SubstatusSortOptions
{
    Id,
    Iid,
    Name,
    DisplayOrder,
    CreatedByUserIid,
    CreatedDate,
    ModifiedByUserIid,
    ModifiedDate
}
