/*
 * Eleven members run from 0 to 10 by position, and IsActive comes last at 10, after the tooltip
 * members.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Subtypes
{
    public enum SubtypeSortOptionsDTO
    {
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
}
