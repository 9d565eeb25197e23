using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Interfaces
{
    /// <summary>
    /// Provides methods for retrieving and searching issues in the system, including form-level permission filtering and user assignment filtering.
    /// </summary>
    public interface IIssueSearchInteractor
    {
        /// <summary>
        /// Retrieves a single issue by its issue number, applying form-level permission filtering to remove visually hidden fields user doesn't have access to.
        /// </summary>
        /// <param name="issueNumber">The issue number to retrieve.</param>
        /// <param name="initiatingUser">The user making the request, used for permission filtering.</param>
        /// <returns>A <see cref="ServiceLayerResponse{ViewIssue}"/> containing the issue or a not-found message.</returns>
        Task<ServiceLayerResponse<ViewIssue>> GetIssue(int issueNumber, IUserIds initiatingUser);
        /// <summary>
        /// Searches for issues using the specified advanced filter criteria, applying form-level permission filtering and optional user-assigned filtering.
        /// </summary>
        /// <param name="filter">The advanced issue filter criteria.</param>
        /// <param name="initiatingUser">The user making the request, used for permission filtering.</param>
        /// <returns>A <see cref="PagedServiceLayerResponse{TModel}"/> containing the matching issues.</returns>
        Task<PagedServiceLayerResponse<ViewIssue>> Search(AdvancedIssueRootFilter filter, IUserIds initiatingUser);
    }
}
