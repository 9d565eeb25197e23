using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Interfaces
{
    /// <summary>
    /// Provides methods to retrieve issue counts by various statuses for a given user in an organization.
    /// </summary>
    public interface IOrganizationIssueCountsInteractor
    {
        /// <summary>
        /// Retrieves counts by the user's perspective in an organization (open, assigned, closed, successfully closed, outstanding, overdue, unclosed subtasks).
        /// </summary>
        /// <param name="userId">The identifier of the user.</param>
        /// <param name="organizationId">The identifier of the organization.</param>
        /// <returns>A <see cref="ServiceLayerResponse{T}"/> containing the counts.</returns>
        Task<ServiceLayerResponse<int>> GetCounts(string userId, int organizationId);
    }
}
