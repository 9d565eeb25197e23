using Obverel.Domain.Models;
using Obverel.Domain.Models.SLA.Severities;

namespace Obverel.Domain.DataAccess.Repository.SLA.Interfaces;

/// <summary>
/// Data access layer for managing Severities
/// </summary>
public interface ISeverityRepository
{
    /// <summary>
    /// Searches for Severities based on specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching Severities</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of Severity rows matching the filter criteria
    /// </returns>
    Task<Paged<ViewSeverity>> Search(SeverityRootFilter filter);

    /// <summary>
    /// Create a new Severity item
    /// </summary>
    /// <param name="severity"></param>
    /// <returns></returns>
    Task<int> Create(CreateSeverity severity, string initiatingUserId);

    /// <summary>
    /// Updates a existing Severity item.
    /// </summary>
    /// <param name="updateSeverity"></param>
    /// <param name="initiatingUserId"></param>
    /// <returns></returns>
    Task Update(UpdateSeverity updateSeverity, string initiatingUserId);

    /// <summary>
    /// Deletes a Severity.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    Task Delete(int id, string initiatingUserId);

    /// <summary>
    /// Checks if all the ids exist in the datastore (may be defined as the caller's tenant)
    /// </summary>
    /// <param name="severityIds"></param>
    /// <returns></returns>
    Task<bool> DoAllExist(List<int> severityIds);

    /// <summary>
    /// Checks if a Severity name is unique.
    /// </summary>
    /// <param name="name">The Severity name to check.</param>
    /// <returns>True if the name is unique, false otherwise.</returns>
    Task<bool> IsUnique(string name);

    /// <summary>
    /// Checks if a Severity name is unique.
    /// </summary>
    /// <param name="id">The Severity ID.</param>
    /// <param name="name">The Severity name to check.</param>
    /// <returns>True if the name is unique, false otherwise.</returns>
    Task<bool> IsUnique(int id, string name);
}
