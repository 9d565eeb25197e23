/*
 * Issue type sortable columns numbered 0 to 10; Id is 0 and Iid 1, separate keys.
 */
namespace Obverel.Domain.Models.IssueTypes
{
    public enum IssueTypeSortOptions
    {
        Id,
        Iid,
        DisplayOrder,
        Name,
        IssueFormIid,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
        IsActive,
        TooltipIsAgentOnly,
    }
}
