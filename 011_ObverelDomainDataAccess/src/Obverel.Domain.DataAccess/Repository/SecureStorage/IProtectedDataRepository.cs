using Obverel.Domain.Models.SecureStorage;

namespace Obverel.Domain.DataAccess.Repository.SecureStorage;

/// <summary>
/// Secure data container repository
/// </summary>
public interface IProtectedDataRepository
{
    /// <summary>
    /// Finds a secure data container by its ID.
    /// This is an async operation.
    /// </summary>
    /// <param name="id">The ID of the container to find.</param>
    /// <returns>A task representing the asynchronous operation. The task result contains the DataContainer with the specified ID.</returns>
    Task<SecureDataContainer> FindAsync(Guid id);

    /// <summary>
    /// Inserts a new data container and save.
    /// </summary>
    /// <param name="data">The data container to insert.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task InsertAndSaveAsync(SecureDataContainer data);

    /// <summary>
    /// Deletes a data container by its ID and saves the changes.
    /// </summary>
    /// <param name="id">The ID of the data container to delete.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task DeleteAsync(Guid id);

    /// <summary>
    /// Updates an existing data container and saves the changes.
    /// </summary>
    /// <param name="data">The data container to update.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task UpdateAndSaveAsync(SecureDataContainer data);
} 
