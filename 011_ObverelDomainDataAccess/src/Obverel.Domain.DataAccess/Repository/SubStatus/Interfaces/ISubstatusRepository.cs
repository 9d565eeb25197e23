using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;

/// <summary>
/// Data access layer for managing Substatuses
/// </summary>
public interface ISubstatusRepository : IExistingEntityRepository<int>
{
    /// <summary>
    /// Searches for substatuses based on filtering, sorting and page.
    /// </summary>
    /// <param name="filter">A substatus filter object containing parameters for name, description, status, category, and more.</param>
    /// <returns>A task that represents the asynchronous search operation, containing a paginated result of the substatus.</returns>
    Task<Paged<ViewSubstatus>> Search(SubstatusRootFilter filter);

    /// <summary>
    /// Retrieves substatus by a specific ID.
    /// </summary>
    /// <param name="id">The substatus ID to search for</param>
    /// <returns>A ViewSubstatus object containing the substatus details if found; otherwise, null.</returns>
    Task<ViewSubstatus> GetById(int id);

    /// <summary>
    /// Creates a new Substatus.
    /// </summary>
    /// <param name="substatus">The substatus to create</param>
    /// <returns>A task that completes when the creation operation is finished.</returns>
    Task<int> Create(CreateSubstatus substatus, string initiatingUserId);

    /// <summary>
    /// Updates a Substatus.
    /// </summary>
    /// <param name="substatus">The substatus contain new properties.</param>
    /// <returns>A task that completes when the update operation is finished.</returns>
    Task Update(UpdateSubstatus substatus, string initiatingUserId);

    /// <summary>
    /// Deletes a Substatus.
    /// </summary>
    /// <param name="id">The ID of the Substatus to delete.</param>
    /// <returns>A task that completes when the delete operation is finished.</returns>
    Task Delete(int id, string initiatingUserId);

    /// <summary>
    /// Checks if all the ids exist in the datastore (may be defined as the caller's tenant)
    /// </summary>
    /// <param name="substatusIds"></param>
    /// <returns></returns>
    Task<bool> DoAllExist(List<int> substatusIds);

    /// <summary>
    /// Checks if a entity name is unique.
    /// </summary>
    /// <param name="name">The entity name to check.</param>
    /// <returns>True if the name is unique, false otherwise.</returns>
    Task<bool> IsUnique(string name);

    /// <summary>
    /// Checks if a entity name is unique.
    /// </summary>
    /// <param name="id">The entity ID.</param>
    /// <param name="name">The entity name to check.</param>
    /// <returns>True if the name is unique, false otherwise.</returns>
    Task<bool> IsUnique(int id, string name);
}
