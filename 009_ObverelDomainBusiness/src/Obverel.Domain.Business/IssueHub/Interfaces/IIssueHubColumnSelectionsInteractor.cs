/*
 * Handles a tab's column selections. It updates them for a user, reads those visible to a user,
 * and reads the tab's selections without any user.
 */
using Obverel.Domain.DataAccess.Models.IssueHub;
namespace Obverel.Domain.Business.IssueHub.Interfaces;

public interface IIssueHubColumnSelectionsInteractor
{
    Task UpdateSelectedColumnsForTab(IEnumerable<SelectedIssueHubIssueColumnUpdate> columnsToUpdate, Guid tabId, string userId);
    Task<IEnumerable<IssueHubColumnSelection>> GetIssueHubColumnSelectionsForTabVisibleToUser(Guid tabId, string userId);
    Task<IEnumerable<IssueHubColumnSelection>> GetIssueHubColumnsForSelectedTab(Guid tabId);
}
