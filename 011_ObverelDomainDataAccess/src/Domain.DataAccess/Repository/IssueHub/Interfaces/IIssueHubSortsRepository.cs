/*
 * Saves, reads and deletes the sort of an issue hub tab, and removes sorts tied to a user-defined
 * field. GetSortForTab returns a nullable IssueHubSort, so callers must handle a tab with no sort.
 */
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Models.IssueHub;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces
{
    public interface IIssueHubSortsRepository
    {
        Task SaveTabSort(System.Guid tabId, string columnName, int columnId, bool isUdf, Globals.SortDirection sortDirection, string initiatingUser);

        Task DeleteTabSortIfExists(System.Guid tabId);

        Task<IssueHubSort?> GetSortForTab(System.Guid tabId);

        Task DeleteUserDefinedFieldSorts(int userDefinedFieldIid, string initiatingUserId);
    }
}
