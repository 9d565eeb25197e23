/*
 * Reads and saves the base filters of an issue hub tab by its Guid, and deletes filters that
 * reference a given user-defined field.
 */
using Obverel.Domain.DataAccess.Models.IssueHub;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces
{
    public interface IIssueHubFiltersRepository
    {
        Task<IEnumerable<IssueHubFilter>> GetBaseFiltersForTab(System.Guid tabId);

        Task SaveBaseFiltersForTab(System.Guid tabId, IEnumerable<IssueHubFilter> filters, string initiatingUser);

        Task DeleteUserDefinedFieldFilters(int userDefinedFieldIid, string initiatingUserId);
    }
}
