using Obverel.Domain.Models;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.DataAccess.Repository.Subtypes.Interfaces;

/// <summary>
/// Repository interface for managing Subtype entities with database operations
/// </summary>
/// <remarks>
/// Provides CRUD operations and search functionality for Subtype management.
/// Supports multi-tenant architectures with proper context handling and various subtype levels.
/// All methods are designed to work with the proper tenant context established by the calling service layer.
/// </remarks>
public interface ISubtypeRepository
{
    /// <summary>
    /// Creates a new subtype entity in the database
    /// </summary>
    /// <param name="subtype">The subtype creation data containing name, description, issue type, and other properties</param>
    /// <param name="initiatingUserId">The ID of the user initiating the creation process</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains the newly created subtype's unique ID.
    /// Returns the database-generated subtype ID if creation succeeds.
    /// </returns>
    /// <remarks>
    /// This method handles the creation of new subtypes with proper tenant context and validation.
    /// The initiatingUserId is used for establishing proper tenant context for the operation.
    /// Ensure that the tenant context has been properly initialized before calling this method.
    /// </remarks>
    Task<int> Create(CreateSubType subtype, string initiatingUserId);

    /// <summary>
    /// Searches for subtypes based on the provided filter criteria with pagination support
    /// </summary>
    /// <param name="filter">The filter criteria to apply when searching subtypes, including pagination settings</param>
    /// <param name="level">The subtype level to search</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a paginated collection of subtypes that match the specified criteria
    /// </returns>
    /// <remarks>
    /// This method performs a paginated search for subtypes based on the provided filter criteria and subtype level.
    /// Returns a Paged<ViewSubType> containing matching subtypes with pagination metadata including total count and page information.
    /// Supports filtering by name, description, issue type, and other subtype properties with configurable sorting and pagination.
    /// Different subtype levels may return different ViewSubtype implementations with level-specific properties.
    /// </remarks>
    Task<Paged<ViewSubtype>> Search(SubtypeRootFilter filter, SubtypeLevel level);

    /// <summary>
    /// Updates an existing subtype entity with the specified data
    /// </summary>
    /// <param name="subtype">The subtype update data containing ID and fields to modify</param>
    /// <param name="initiatingUserId">The ID of the user initiating the update process</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    /// <remarks>
    /// This method handles the update of existing subtypes with proper validation and tenant context.
    /// The initiatingUserId is used for establishing proper tenant context for the operation.
    /// Ensure that the tenant context has been properly initialized before calling this method.
    /// The subtype must exist in the datastore for the update to succeed.
    /// </remarks>
    Task Update(UpdateSubtype subtype, string initiatingUserId);

    /// <summary>
    /// Deletes a subtype entity from the database by its unique identifier
    /// </summary>
    /// <param name="id">The unique identifier of the subtype to delete</param>
    /// <param name="level">The subtype level</param>
    /// <param name="initiatingUserId">The ID of the user initiating the deletion process</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    /// <remarks>
    /// This method handles the deletion of subtypes by their primary key.
    /// The initiatingUserId is used for establishing proper tenant context for the operation.
    /// Ensure that the tenant context has been properly initialized before calling this method.
    /// This operation is irreversible - ensure proper validation is performed before deletion.
    /// </remarks>
    Task Delete(int id, SubtypeLevel level, string initiatingUserId);

    /// <summary>
    /// Deletes all subtypes associated with a specific issue type identifier
    /// </summary>
    /// <param name="id">The unique identifier of the issue type whose subtypes should be deleted</param>
    /// <param name="initiatingUserId">The ID of the user initiating the deletion process</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    /// <remarks>
    /// This method handles the bulk deletion of all subtypes associated with a specific issue type.
    /// Useful when an issue type is being removed or restructured.
    /// The initiatingUserId is used for establishing proper tenant context for the operation.
    /// Ensure that the tenant context has been properly initialized before calling this method.
    /// This is a destructive operation that removes multiple subtype records - use with extreme caution.
    /// </remarks>
    Task DeleteByIssueTypeId(int id, string initiatingUserId);

    /// <summary>
    /// Checks if all the specified subtype IDs exist in the datastore for the caller's tenant
    /// </summary>
    /// <param name="subtypeIds">List of subtype IDs to verify existence</param>
    /// <param name="level">The subtype level</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains true if all subtypes exist, false otherwise.
    /// This is useful for validation before operations that require all subtypes to be present and accessible.
    /// </returns>
    /// <remarks>
    /// This method provides tenant-aware existence checking for a collection of subtype IDs.
    /// All subtypes must be accessible within the caller's tenant context for this method to return true.
    /// Useful for validating bulk operations and ensuring data integrity.
    /// The method respects tenant isolation and will only check subtypes within the current tenant context.
    /// </remarks>
    Task<bool> DoAllExist(List<int> subtypeIds, SubtypeLevel level);

    /// <summary>
    /// Checks if a subtype name is unique within the caller's tenant
    /// </summary>
    /// <param name="name">The subtype name to check for uniqueness</param>
    /// <param name="level">The subtype level</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains true if the name is unique, false otherwise.
    /// This method returns true when no subtype with the specified name exists within the current tenant.
    /// </returns>
    /// <remarks>
    /// This method provides tenant-aware uniqueness checking for subtype names.
    /// Only subtypes within the current tenant context are considered for uniqueness validation.
    /// Useful for preventing duplicate subtype names when creating new subtypes.
    /// </remarks>
    Task<bool> IsUnique(string name, SubtypeLevel level);

    /// <summary>
    /// Checks if a subtype name is unique within the caller's tenant, excluding a specific subtype ID
    /// </summary>
    /// <param name="id">The subtype ID to exclude from the uniqueness check (typically the subtype being updated)</param>
    /// <param name="name">The subtype name to check for uniqueness</param>
    /// <param name="level">The subtype level</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains true if the name is unique within the tenant, false otherwise.
    /// This method returns true when no other subtype with the specified name exists within the current tenant, excluding the subtype with the given ID.
    /// </returns>
    /// <remarks>
    /// This method provides tenant-aware uniqueness checking for subtype names during updates.
    /// Only subtypes within the current tenant context are considered for uniqueness validation.
    /// Useful for update operations where the subtype being updated should not conflict with itself.
    /// The excluded ID parameter allows updating a subtype to keep its existing name or change it to a unique name.
    /// </remarks>
    Task<bool> IsUnique(int id, string name, SubtypeLevel level);

    /// <summary>
    /// Checks if the subtype is associated with the given parent ID in the given table.
    /// </summary>
    /// <param name="subtypeId"></param>
    /// <param name="parentId"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    Task<bool> HasValidParentId(int subtypeId, int parentId, SubtypeLevel level);
}
