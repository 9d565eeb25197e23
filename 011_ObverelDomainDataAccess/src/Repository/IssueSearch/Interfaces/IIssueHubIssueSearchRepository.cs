/*
 * Searches open issues for the issue hub: one method returns a page of list items, the other
 * counts matches per view. Both take the requesting user as a tuple of user id and whether the
 * login has any role.
 */
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.DataAccess.Repository.IssueSearch.Interfaces;

public interface IIssueHubIssueSearchRepository
{
    Task<Paged<IssueHubIssueListItem>> GetAllOpenIssues(int itemsPerPage, int pageNumber, IssueHubIssueSort issueHubIssueSort, IEnumerable<IssueHubColumnSelection> columns, IEnumerable<IssueHubIssueFilter> filters, (string requestingUserId, bool loginHasAnyRole) requestingUser);
    /// <summary>
    /// Each criterion pairs a view id with its columns and filters, and the results pair view ids
    /// with issue counts.
    /// </summary>
    Task<IEnumerable<(Guid viewId, int numberOfIssues)>> GetOpenIssuesCounts((string requestingUserId, bool loginHasAnyRole) requestingUser, IEnumerable<(Guid viewId, IEnumerable<IssueHubColumnSelection> columns, IEnumerable<IssueHubIssueFilter> filters)> requestCriteria);
}
