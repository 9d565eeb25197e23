/*
 * Adds notes for a duplicate-close request, given the involved issues already loaded into a
 * dictionary keyed by issue number.
 */
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
namespace Obverel.Domain.Business.Issues.Close.Interfaces;

public interface IAddDuplicateIssueNotesInteractor
{
    Task<ServiceLayerResponse> AddDuplicateNotes(
        CloseDuplicateIssues data,
        Dictionary<int, ViewIssue> issuesByNumber,
        Users.Interfaces.IUserIds initiatingUser);
}
