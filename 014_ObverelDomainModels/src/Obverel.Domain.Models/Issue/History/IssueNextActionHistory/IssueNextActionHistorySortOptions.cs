/*
 * Next-action history sortable columns numbered 0 to 4; Id is the default.
 */
namespace Obverel.Domain.Models.Issue.History.IssueNextActionHistory
{
    public enum IssueNextActionHistorySortOptions
    {
        Id,
        IssueIid,
        AssignedToId,
        AssignedDate,
        AssignedById,
    }
}
