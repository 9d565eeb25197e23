using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Interfaces
{
    /// <summary>
    /// Retrieves multiple issues by their issue numbers in a single efficient batch query.
    /// Uses FETCH to load many issues in one database round-trip rather than N individual queries.
    /// </summary>
    public interface IGetIssuesByNumberInteractor
    {
        /// <summary>
        /// Retrieves multiple issues by their issue numbers (e.g., from agent request search results).
        /// Performance: Uses FETCH to load all issues in a single database call.
        /// </summary>
        /// <param name="issueNumbers">The issue numbers to retrieve</param>
        /// <param name="initiatingUser">The user requesting the issues</param>
        /// <returns>Dictionary mapping issue number to view issue for efficient lookup</returns>
        Task<ServiceLayerResponse<Dictionary<int, ViewIssue>>> GetIssuesByNumber(
            IEnumerable<int> issueNumbers, IUserIds initiatingUser);
    }
}
