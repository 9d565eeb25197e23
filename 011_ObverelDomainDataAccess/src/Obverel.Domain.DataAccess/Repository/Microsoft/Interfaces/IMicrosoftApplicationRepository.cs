using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;

/// <summary>
/// Keyed by Guid through IExistingActiveEntityRepository&lt;Guid&gt;, so the base interface takes
/// the same key as GetById, Update and Delete. Create returns only the new Guid, not the row, so a
/// caller that needs the stored row must call GetById with it. GetById returns null when no
/// application has that ID, and callers must handle that.
/// </summary>
public interface IMicrosoftApplicationRepository : IExistingActiveEntityRepository<Guid>
{
    /// <summary>
    /// Searches for Microsoft applications based on specified filter conditions with pagination support
    /// </summary>
    /// <param name="filter">The filter conditions to apply for searching Microsoft applications</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated
    /// collection of Microsoft application rows matching the filter criteria
    /// </returns>
    Task<Paged<MicrosoftApplicationRow>> Search(AdvancedMicrosoftApplicationFilter filter);

    /// <summary>
    /// Creates a new Microsoft application provider
    /// </summary>
    /// <param name="provider">The Microsoft application configuration data to create</param>
    /// <param name="initiatingUserId">The ID of the user initiating the creation</param>
    /// <returns>
    /// A task representing the asynchronous operation with the created entity's unique identifier
    /// </returns>
    Task<Guid> Create(MicrosoftApplicationRow provider, string initiatingUserId);

    /// <summary>
    /// Update a Microsoft application provider
    /// </summary>
    /// <param name="provider">Microsoft application provider details</param>
    Task Update(MicrosoftApplicationRow provider, string initiatingUserId);

    /// <summary>
    /// Delete a Microsoft application provider
    /// </summary>
    /// <param name="id">The identifier of the field to delete</param>
    Task Delete(Guid id, string initiatingUserId);

    /// <summary>
    /// Retrieves a Microsoft application by its unique runtime identifier.
    /// </summary>
    /// <param name="id">The unique identifier of the Microsoft application to retrieve</param>
    /// <returns>
    /// A task representing the asynchronous operation. The task result contains the Microsoft 
    /// application with the specified ID, or null if no application with the given ID exists.
    /// </returns>
    Task<MicrosoftApplicationRow> GetById(Guid id);
}
