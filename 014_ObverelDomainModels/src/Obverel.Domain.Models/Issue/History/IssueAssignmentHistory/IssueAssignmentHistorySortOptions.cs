/*
 * Assignment history sortable columns numbered 0 to 5 in declaration order; Id is 0.
 */
namespace Obverel.Domain.Models.Issue.History.IssueAssignmentHistory
{
    public enum IssueAssignmentHistorySortOptions
    {
        Id,
        IssueIid,
        AssignedTo,
        AssignedBy,
        AssignedDate,
        AutoAssignType,
    }
}
