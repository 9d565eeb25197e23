/*
 * Keeps the columns selected for each issue hub tab. It reads them by tab id, updates them for a
 * tab and user, and deletes selections tied to a user-defined field.
 */
using Obverel.Domain.DataAccess.Models.IssueHub;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces
{
    public interface IIssueHubColumnSelectionsRepository
    {
        Task<IEnumerable<IssueHubColumnSelection>> GetIssueHubColumnSelections(System.Guid tabId);

        Task UpdateSelectedColumns(IEnumerable<SelectedIssueHubIssueColumnUpdate> columnsToUpdate, System.Guid issueHubTabId, string userId);

        Task DeleteUserDefinedFieldColumnSelections(int userDefinedFieldIid, string initiatingUserId);
    }
}
