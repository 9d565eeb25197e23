/*
 * Provides paged search and saving of next-action history entries; saving takes the initiating
 * user id and returns an int.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;

namespace Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;

public interface IIssueNextActionHistoryRepository
{
    Task<Paged<ViewNextActionHistory>> Search(IssueNextActionHistoryRootFilter filter);
    Task<int> SaveNextActionHistory(CreateNextActionHistory history, string initiatingUserId);
}
