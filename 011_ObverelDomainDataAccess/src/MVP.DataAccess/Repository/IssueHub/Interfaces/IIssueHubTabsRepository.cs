using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueHubViews;

namespace Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces
{
    /// <summary>
    /// Class <c>IIssueHubTabsRepository</c> is the Repository interface used to interact with Entity <c>IssueHubTab</c>.
    /// </summary>
    public interface IIssueHubTabsRepository : IExistingActiveEntityRepository<Guid>
    {
        #region Read
        /// <summary>
        /// Get all the Tabs for Issue Hub UI
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<IssueHubTab>?> GetAllTabs();

        /// <summary>
        /// Get Count of Active Tabs
        /// </summary>
        /// <returns></returns>
        public Task<int> GetActiveTabCount();

        /// <summary>
        /// Get Tab With Id
        /// </summary>
        /// <param name="id">Guid as string</param>
        /// <returns></returns>
        public Task<IssueHubTab?> GetTabWithId(string id);
        #endregion

        #region Write
        /// <summary>
        /// Set IsActive state for a tab
        /// </summary>
        /// <param name="id">Guid as string</param>
        /// <param name="isActive">New state</param>
        /// <param name="initiatingUser">Requesting User</param>
        /// <returns></returns>
        public Task SetTabState(string id, bool isActive, string initiatingUser);

        /// <summary>
        /// Add a Tab
        /// </summary>
        /// <param name="displayName">Desired friendly-name of the new tab</param>
        /// <param name="displayOrder">Desired display position of the new tab (within the set of all tabs)</param>
        /// <returns>Id the new tab (When id is successfully created)</returns>
        public Task<Guid> AddTab(string displayName, double displayOrder, string initiatingUser);

        /// <summary>
        /// Clone a new tab from an existing tab
        /// </summary>
        /// <param name="idToClone">Guid to clone from</param>
        /// <param name="displayName">Defaults to source Name if not provided</param>
        /// <param name="displayOrder">Defaults to 1 higher than current highest if not provided</param>
        /// <param name="initiatingUser">Requesting User</param>
        /// <returns></returns>
        public Task<Guid> CloneTab(Guid idToClone, string displayName, double displayOrder, string initiatingUser);

        /// <summary>
        /// Get the highest current display order
        /// </summary>
        /// <returns>(double)</returns>
        public Task<double> GetHighestDisplayOrder();

        /// <summary>
        /// Delete Tab
        /// </summary>
        /// <param name="userId">Requesting User</param>
        /// <param name="id">Guid</param>
        /// <returns></returns>
        public Task DeleteTab(string userId, Guid id);

        /// <summary>
        /// Update Tab
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tabName"></param>
        /// <param name="initiatingUser">Requesting User</param>
        /// <returns></returns>
        public Task UpdateTab(Guid id, string tabName, string initiatingUser);

        /// <summary>
        /// displayOrder is a double, as in AddTab, so a value such as 1.5 can place a tab between
        /// tabs at 1 and 2. The requesting user comes first here, as in DeleteTab, but AddTab and
        /// UpdateTab take it last.
        /// </summary>
        public Task UpdateTabOrder(string userId, Guid tabId, double displayOrder);
        #endregion

        /// <summary>
        /// Returns one page of issue hub views, not tabs. Tab lookups here take the id either as a
        /// Guid or as a Guid string, so callers must match the overload they call.
        /// </summary>
        public Task<Paged<ExistingIssueHubView>> GetPaged(IssueHubViewFilter filter);
    }
}
