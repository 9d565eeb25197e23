/*
 * Sort keys for subtypes, including parent, tooltip and active flags; Id is the zero default.
 */
namespace Obverel.Domain.Models.Subtypes;

public enum SubtypeSortOptions
{
    Id,
    Iid,
    Name,
    ParentIid,
    DisplayOrder,
    CreatedByUserIid,
    CreatedDate,
    ModifiedByUserIid,
    ModifiedDate,
    Tooltip,
    TooltipIsAgentOnly,
    IsActive
}
