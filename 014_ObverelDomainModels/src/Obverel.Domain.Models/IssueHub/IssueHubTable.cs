/*
 * Tables the issue hub draws on, with explicit contiguous numbers 0 to 23; Issues is 0 and the
 * default.
 */
namespace Obverel.Domain.Models.IssueHub
{
    public enum IssueHubTable : int
    {
        Issues = 0,
        IssueIndicators = 1,
        /// <summary>
        /// The five Users_ members each keep a distinct number, 2 to 6, rather than sharing one.
        /// </summary>
        Users_SubmittedBy = 2,
        Users_AssignedTo = 3,
        Users_NextActionBy = 4,
        Users_ReopenedBy = 5,
        Users_EnteredBy = 6,
        IssueTypes = 7,
        Substatus = 8,
        Priorities = 9,
        Departments = 10,
        Organizations = 11,
        ServiceLevels = 12,
        Locations = 13,
        Assets = 14,
        Causes = 15,
        Classes = 16,
        Projects = 17,
        QuickPicks = 18,
        SubmissionMethod = 19,
        IssueSubTypes1 = 20,
        IssueSubTypes2 = 21,
        IssueSubTypes3 = 22,
        IssueSubTypes4 = 23,
    }
}
