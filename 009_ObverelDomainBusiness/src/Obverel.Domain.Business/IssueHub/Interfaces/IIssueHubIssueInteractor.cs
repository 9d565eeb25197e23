/*
 * Declares paging of a tab's issues with sort and filters, open-issue counts per tab, a tab's base
 * sort and a normalized form of a requested sort. It also declares the associated issue fields of
 * one issue.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.IssueForm;
namespace Obverel.Domain.Business.IssueHub.Interfaces;

public interface IIssueHubIssueInteractor
{
    Task<Paged<IssueHubIssueListItem>> GetIssuesAdjustingFiltersForUsersTimeZone(
        Guid tabId,
        int itemsPerPage,
        int pageNumber,
        IssueHubIssueSort issueSort,
        IList<IssueHubIssueFilter> filters,
        string requestingUserId);

    /// <summary>
    /// Results come back as tabId and count pairs, not a dictionary, so callers match counts to
    /// tabs by tabId.
    /// </summary>
    Task<IEnumerable<(Guid tabId, int issueCount)>> GetOpenIssuesCountsAdjustingFilterForUsersTimeZone(
        IEnumerable<Guid> tabIds,
        string requestingUserId);

    Task<IssueHubIssueSort> GetBaseTabSort(Guid tabId);
    Task<IssueHubIssueSort> NormalizeSort(Guid tabId, IssueHubIssueSort issueSort);
    Task<ServiceLayerResponse<IEnumerable<ViewIssueFormField>>> GetAssociatedIssueFieldsForIssue(int issueIid, IUserIds initiatingUser);
}
