/*
 * Inserts a set of tasks for one issue, found by its iid.
 */
using Obverel.Domain.Models.Issue.Create;

namespace Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;

public interface IIssueTaskCreateRepository
{
    Task InsertIssueTasks(int issueIid, IEnumerable<CreateIssueTask> tasks);
}
