using Obverel.Domain.Models;
using Obverel.Domain.Models.Priorities;

namespace Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;

/// <summary>
/// Data access layer for managing Priorities
/// </summary>
public interface IPriorityRepository
{
    /// <summary>
    /// Creates a new Priority.
    /// </summary>
    /// <param name="priority">The priority to create</param>
    /// <param name="initiatingUserId">The initiating user's ID</param>
    /// <returns>A task that completes when the creation operation is finished.</returns>
    Task<int> Create(CreatePriority priority, string initiatingUserId);

    /// <summary>
    /// Searches for priorities based on filtering, sorting and page.
    /// </summary>
    /// <param name="filter">A priority filter object containing parameters for name, description, and custom tab.</param>
    /// <returns>A task that represents the asynchronous search operation, containing a paginated result of the priorities.</returns>
    Task<Paged<ViewPriority>> Search(PriorityRootFilter filter);

    /// <summary>
    /// Updates a Priority.
    /// </summary>
    /// <param name="priority">The priority containing updated information.</param>
    /// <param name="initiatingUserId">The user performing the update.</param>
    /// <returns>A task that completes when the update operation is finished.</returns>
    Task Update(UpdatePriority priority, string initiatingUserId);

    /// <summary>
    /// Deletes a Priority.
    /// </summary>
    /// <param name="id">The ID of the priority to delete.</param>
    /// <returns>A task that completes when the delete operation is finished.</returns>
    Task Delete(int id, string initiatingUserId);

    /// <summary>
    /// Checks if all the ids exist in the datastore (may be defined as the caller's tenant)
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    Task<bool> DoAllExist(List<int> ids);

    /// <summary>
    /// Checks if a Priority name is unique.
    /// </summary>
    /// <param name="name">The Priority name to check.</param>
    /// <returns>True if the name is unique, false otherwise.</returns>
    Task<bool> IsUnique(string name);

    /// <summary>
    /// Checks if a Priority name is unique.
    /// </summary>
    /// <param name="id">The Priority ID.</param>
    /// <param name="name">The Priority name to check.</param>
    /// <returns>True if the name is unique, false otherwise.</returns>
    Task<bool> IsUnique(int id, string name);
}
