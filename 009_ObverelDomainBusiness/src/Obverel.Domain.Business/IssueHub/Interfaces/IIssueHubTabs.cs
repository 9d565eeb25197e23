/*
 * Declares issue hub tab management. It covers active tabs and their ids, administration listings
 * and paged view search, and enabling, disabling, adding, cloning, deleting and renaming tabs. It
 * also covers reordering and setting the default tab per user, plus custom-tab checks and
 * restrictions.
 */
using Obverel.Domain.Business.IssueHub.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueHub;
using Obverel.Domain.Models.IssueHubViews;
using Obverel.Domain.Models.User;
namespace Obverel.Domain.Business.IssueHub.Interfaces;

public interface IIssueHubTabs
{
    Task<IEnumerable<TabDefinition>> GetActiveTabs(string userId);
    /// <summary>
    /// Active tab ids are nullable Guids, so callers must handle null entries; one overload takes a
    /// CreateUser and the other a user id.
    /// </summary>
    Task<IEnumerable<Guid?>> GetActiveTabIds(CreateUser user);
    Task<IEnumerable<Guid?>> GetActiveTabIds(string userId);
    Task<IEnumerable<IssueHubTabForAdministrationView>> GetAllTabsForAdministrationView();
    /// <summary>
    /// DisableTab and EnableTab take the tab id as a string, whereas the other tab calls take a
    /// Guid.
    /// </summary>
    Task<ToggleInteractorResult> DisableTab(string id, string user);
    Task<ToggleInteractorResult> EnableTab(string id, string user);
    Task DeleteTab(string user, Guid tabId);
    Task<NewTab> AddTab(string initiatingUser);
    Task<NewTab> CloneTab(string initiatingUser, Guid tabId);
    Task UpdateTabName(Guid tabId, string user, string tabName);
    Task<bool> IsCustomTab(Guid tabId);
    Task<IEnumerable<IssueHubTab>> GetActiveCustomTabRestrictions();
    Task UpdateTabsOrder(string userId, List<Guid> tabs);
    Task UpdateDefaultTab(string userId, Guid defaultTabId);
    Task<string> GetTabNameById(Guid tabId);
    Task<PagedServiceLayerResponse<ExistingIssueHubView>> GetPaged(IssueHubViewFilter filter, IUserIds initiatingUser);
}
