/*
 * Returns an integer for a user's assigned tasks on one issue.
 */
namespace Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;

public interface IIssueTaskRepository
{
    Task<int> GetAssignedTasksOnIssue(int issueNbr, string userId);
}
