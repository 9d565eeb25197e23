/*
 * Reads a tab's base filter, which may be absent, and saves it. It also removes filters tied to
 * unselected columns, recording the initiating user.
 */
using Obverel.Domain.Models.Issue;
namespace Obverel.Domain.Business.IssueHub.Interfaces;

public interface IIssueHubFiltersInteractor
{
    Task<IssueHubIssueFilter?> GetBaseFilterForTab(Guid tabId);
    Task SaveBaseFilterForTab(Guid tabId, IssueHubIssueFilter filter, string initiatingUser);
    Task RemoveFiltersFromUnselectedColumns(Guid tabId, string initiatingUser);
}
