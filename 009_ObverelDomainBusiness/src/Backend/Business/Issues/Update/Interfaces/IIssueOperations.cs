using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Issue;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    /// <summary>
    /// Provides query operations related to issue patching, including retrieving full issue state by issue number.
    /// </summary>
    public interface IIssueOperations
    {
        /// <summary>
        /// Retrieves the full state of an issue by its issue number, including all associated asset data used for patching, audit, and history logic.
        /// </summary>
        /// <param name="issueNumber">The issue number to retrieve.</param>
        /// <param name="initiatingUser">The user requesting the issue, used for permission filtering.</param>
        /// <returns>A <see cref="ViewIssue"/> representing the issue.</returns>
        Task<ViewIssue> GetIssue(int issueNumber, IUserIds initiatingUser);
    }
}
