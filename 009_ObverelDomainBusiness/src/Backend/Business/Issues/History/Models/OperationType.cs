/*
 * Six operation kinds with implicit values 0 to 5, starting with IssueClose.
 */
namespace Obverel.Domain.Business.Issues.History.Models
{
    public enum OperationType
    {
        IssueClose,
        IssueCreate,
        IssueEdit,
        IssueAssign,
        TaskAdd,
        ApplySubstatusRule
    }
}
