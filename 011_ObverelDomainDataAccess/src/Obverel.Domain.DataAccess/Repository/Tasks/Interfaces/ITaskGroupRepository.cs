using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;

/// <summary>
/// DoAllExist returns true only when every ID is a task group, so a single plain task ID makes it
/// false. GetTaskGroupItems accepts task and task group IDs mixed together and returns
/// CreateIssueTask values. The interface inherits IExistingActiveEntityRepository&lt;int&gt;, keyed
/// by the same int ID that Update and Delete use.
/// </summary>
public interface ITaskGroupRepository : IExistingActiveEntityRepository<int>
{
    /// <summary>
    /// Searches for task groups based on filtering, sorting and page
    /// </summary>
    /// <param name="filter">A filter object containing filter modifiers, sorting, and page.</param>
    /// <returns></returns>
    Task<Paged<ViewTaskGroup>> Search(AdvancedTaskGroupFilter filter);

    /// <summary>
    /// Creates a new task group.
    /// </summary>
    /// <param name="taskGroup">A task group containing properties to be created</param>
    /// <param name="initiatingUser">The initiating user's id.</param>
    /// <returns>A task that returns the new task group's ID after creation.</returns>
    Task<int> Create(CreateTaskGroup taskGroup, string initiatingUser);

    /// <summary>
    /// Updates an existing record.
    /// </summary>
    /// <param name="taskGroup">A record that contains the ID and containing new property values.</param>
    /// <param name="initiatingUser">The initiating user's id.</param>
    /// <returns></returns>
    Task Update(UpdateTaskGroup taskGroup, string initiatingUser);

    /// <summary>
    /// Deletes a task group.
    /// </summary>
    /// <param name="id">Primary key of the task to delete.</param>
    /// <param name="initiatingUser">The initiating user's id.</param>
    /// <returns></returns>
    Task Delete(int id, string initiatingUser);

    /// <summary>
    /// Checks if all the specified IDs refer to a task group.
    /// </summary>
    /// <param name="ids">The task group IDs to verify.</param>
    /// <returns>True if all IDs are task groups; otherwise false.</returns>
    Task<bool> DoAllExist(IEnumerable<int> ids);

    /// <summary>
    /// Gets a collection of task group items from a collection of task/task group ids.
    /// </summary>
    /// <param name="ids">The collection of unique ids.</param>
    /// <returns>The task group's tasks.</returns>
    Task<IEnumerable<CreateIssueTask>> GetTaskGroupItems(IEnumerable<int> ids);
}
