using Obverel.Domain.DataAccess.Models.Issues.Tasks;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces
{
    /// <summary>
    /// The notification methods take (initiatingUserId, issueIid, issueTaskIid). The two ints are
    /// adjacent, so swapping them compiles silently. SendTaskAvailableNotifications takes issueIid
    /// before the before and after availability XML strings, whatever order its doc lists.
    /// GetTasksAvailability returns TaskAvailability values, while that method receives the
    /// snapshots as XML strings. The history method for an added task takes the task text, and the
    /// one for a deleted task takes an int displayOrder instead.
    /// </summary>
    public interface IIssueTasksRepository : IExistingEntityRepository<int>
    {
        /// <summary>
        /// Retrieves Issue Tasks based on the Filter.
        /// </summary>
        /// <param name="filter">Parameters for filtering the list of tasks.</param>
        /// <returns>A paginated list of Issue Tasks.</returns>
        Task<Paged<ViewIssueTask>> Search(IssueTaskRootFilter filter);

        /// <summary>
        /// Creates a Task attached to an Issue.
        /// </summary>
        /// <param name="issueTask">The new Task to create.</param>
        /// <returns>The 'id' number of the new Task.</returns>
        Task<int> Create(CreateIssueTaskData issueTask);

        /// <summary>
        /// Deletes an Issue Task by marking it as deleted.
        /// </summary>
        /// <param name="iid">The IID of the Task to delete.</param>
        Task Delete(int iid);

        /// <summary>
        /// Retrieves the task availability based on the dependent/dependee tasks when issue is assigned to a user or group.
        /// </summary>
        /// <param name="issueIid"></param>
        /// <returns></returns>
        Task<IEnumerable<TaskAvailability>> GetTasksAvailability(int issueIid);

        /// <summary>
        /// Send notification to the task owner for the canceled task.
        /// </summary>
        /// <param name="initiatingUserId"></param>
        /// <param name="issueIid"></param>
        /// <param name="issueTaskIid"></param>
        /// <returns></returns>
        Task SendTaskCancelledNotifications(string initiatingUserId, int issueIid, int issueTaskIid);

        /// <summary>
        /// Send notification to the task owner for the assigned task.
        /// </summary>
        /// <param name="initiatingUserId"></param>
        /// <param name="issueIid"></param>
        /// <param name="issueTaskIid"></param>
        /// <returns></returns>
        Task SendTaskAssignedNotifications(string initiatingUserId, int issueIid, int issueTaskIid);

        /// <summary>
        /// Send notification to the task owner for the completed task.
        /// </summary>
        /// <param name="initiatingUserId"></param>
        /// <param name="issueIid"></param>
        /// <param name="issueTaskIid"></param>
        /// <returns></returns>
        Task SendTaskCompletedNotifications(string initiatingUserId, int issueIid, int issueTaskIid);

        /// <summary>
        /// Send the notification for the available tasks.
        /// </summary>
        /// <param name="initiatingUserId"></param>
        /// <param name="beforeAvailabilityXml"></param>
        /// <param name="afterAvailabilityXml"></param>
        /// <param name="issueIid"></param>
        /// <returns></returns>
        Task SendTaskAvailableNotifications(string initiatingUserId, int issueIid, string beforeAvailabilityXml, string afterAvailabilityXml);

        /// <summary>
        /// Update task history when task is added to the issue.
        /// </summary>
        /// <param name="issueIid"></param>
        /// <param name="issueTaskIid"></param>
        /// <param name="taskText"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task UpdateTaskHistoryForTaskAddedToIssue(int issueIid, int issueTaskIid, string taskText, string initiatingUserId);

        /// <summary>
        /// Update task history when task is deleted from the issue.
        /// </summary>
        /// <param name="issueIid"></param>
        /// <param name="issueTaskIid"></param>
        /// <param name="displayOrder"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task UpdateTaskHistoryForTaskDeletedFromIssue(int issueIid, int issueTaskIid, int displayOrder, string initiatingUserId);

        /// <summary>
        /// Delete the due date reminder for the issue task if any.
        /// </summary>
        /// <param name="issueTaskIid"></param>
        /// <returns></returns>
        Task DeleteDueDateReminderIfAny(int issueTaskIid);
    }
}
