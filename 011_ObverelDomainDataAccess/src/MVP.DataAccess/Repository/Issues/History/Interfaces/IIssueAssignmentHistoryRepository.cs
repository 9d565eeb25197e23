/*
 * Provides paged search and saving of issue assignment history; saving records the initiating user
 * id and returns an int.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;

namespace Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;

public interface IIssueAssignmentHistoryRepository
{
    Task<Paged<ViewAssignmentHistory>> Search(IssueAssignmentHistoryRootFilter filter);
    Task<int> SaveAssignmentHistory(CreateAssignmentHistory history, string initiatingUserId);
}
