/*
 * Provides paged search and saving of substatus history; saving takes the initiating user id and
 * returns an int.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;

public interface IIssueSubstatusHistoryRepository
{
    Task<Paged<ViewSubstatusHistory>> Search(IssueSubstatusHistoryRootFilter filter);

    Task<int> SaveSubstatusHistory(SubstatusHistory newHistory, string initiatingUserId);
}
