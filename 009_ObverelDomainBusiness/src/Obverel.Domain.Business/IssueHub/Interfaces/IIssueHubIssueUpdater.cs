/*
 * Applies new values to the listed issue numbers for the current user and returns the issues that
 * could not be updated, each with its reason.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
namespace Obverel.Domain.Business.IssueHub.Interfaces
{
    public interface IIssueHubIssueUpdater
    {
        Task<IEnumerable<NonEditableIssuesAndReasonForExclusion>> UpdateIssuesAndReturnThoseThatCantBe(
            List<int> issueNumbers,
            NewIssueValues issueValues,
            string currentUser);
    }
}
