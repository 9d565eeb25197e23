using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;

/// <summary>
/// Implementers must also supply IActivatable's members.
/// </summary>
public interface ITaskRepository : IActivatable
{
    /// <summary>
    /// Searches for tasks based on filtering, sorting and page
    /// </summary>
    /// <param name="filter">A filter object containing filter modifiers, sorting, and page.</param>
    /// <returns></returns>
    Task<Paged<ViewTask>> Search(TaskFilter filter);

    /// <summary>
    /// Returns the int ID of the created task.
    /// </summary>
    Task<int> Create(TaskBase taskBase, string initiatingUserId);
}
