/*
 * Handles global issues: settings and a should-process check, reads of a global issue and its
 * child issues, and cascading updates or closure to the children.
 */
using Obverel.Domain.Models.Issue.GlobalIssues;

namespace Obverel.Domain.DataAccess.Repository.Issues.GlobalIssues.Interfaces;

public interface IGlobalIssuesRepository
{
    Task<bool> ShouldProcessGlobalIssue(int issueIid);
    Task<GlobalIssueSettings> GetGlobalIssueSettings();
    Task<IEnumerable<int>> GetChildIssueNumbers(int globalIssueIid);
    Task<IEnumerable<GlobalIssueFields>> GetChildIssues(int globalIssueIid);
    Task<GlobalIssueFields?> GetGlobalIssue(int globalIssueIid);
    /// <summary>
    /// Returns a sequence of cascade responses and records the initiating user.
    /// </summary>
    Task<IEnumerable<GlobalIssueCascadeResponse>> UpdateChildIssues(GlobalIssueCascadeRequest request, string initiatingUserId);
    Task CloseChildIssues(int globalIssueIid, string initiatingUserId);
}
