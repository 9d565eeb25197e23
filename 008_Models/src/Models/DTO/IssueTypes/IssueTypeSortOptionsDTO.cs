/*
 * Ten members are numbered 0 to 9, with DisplayOrder at 1 and TooltipIsAgentOnly last at 9.
 */
namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes
{
    public enum IssueTypeSortOptionsDTO
    {
        Iid,
        DisplayOrder,
        Name,
        IssueFormIid,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
        IsActive,
        TooltipIsAgentOnly
    }
}
