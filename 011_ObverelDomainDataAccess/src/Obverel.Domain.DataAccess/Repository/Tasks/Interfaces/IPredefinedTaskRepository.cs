using Obverel.Domain.DataAccess.Models.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;

/// <summary>
/// Tasks and task groups are fetched by separate int IDs. GetPaged returns both kinds together as
/// TaskGroupItem rows.
/// </summary>
public interface IPredefinedTaskRepository
{
    /// <summary>
    /// Retrieves a predefined task by its ID.
    /// </summary>
    /// <param name="id">The task ID.</param>
    /// <returns>The task.</returns>
    Task<PredefinedTask> GetTaskById(int id);

    /// <summary>
    /// Retrieves a task group by its ID.
    /// </summary>
    /// <param name="id">The group ID.</param>
    /// <returns>The task group.</returns>
    Task<TaskGroup> GetGroupById(int id);

    /// <summary>
    /// Get tasks and taskgroups by filter criteria
    /// </summary>
    /// <param name="filter"></param>
    /// <returns></returns>
    Task<Paged<TaskGroupItem>> GetPaged(TaskGroupItemFilter filter);
}
