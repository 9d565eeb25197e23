using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.DataAccess.Repository.Menus.interfaces;

/// <summary>
/// Repository for user bookmark operations.
/// </summary>
public interface IBookmarksRepository
{
    /// <summary>
    /// Get bookmarks for a user, ordered by OrderIndex.
    /// </summary>
    /// <param name="userId">The user's ID.</param>
    /// <returns>List of bookmarks with joined pretty names.</returns>
    Task<IEnumerable<UserBookmark>> GetForUser(string userId);

    /// <summary>
    /// Save (upsert) a bookmark for a user.
    /// </summary>
    /// <param name="userId">The user's ID.</param>
    /// <param name="bookmark">The bookmark to save.</param>
    /// <returns>The GUID of the saved bookmark.</returns>
    Task<Guid> Save(string userId, UserBookmark bookmark);

    /// <summary>
    /// Delete a specific bookmark.
    /// </summary>
    /// <param name="userId">The user's ID.</param>
    /// <param name="id">The bookmark GUID.</param>
    Task Delete(string userId, Guid id);

    /// <summary>
    /// Update the order of bookmarks and return the reordered list.
    /// </summary>
    /// <param name="userId">The user's ID.</param>
    /// <param name="bookmarkOrder">List of bookmark GUIDs in their new order.</param>
    /// <returns>The reordered list of bookmarks.</returns>
    Task<IEnumerable<UserBookmark>> Reorder(string userId, List<Guid> bookmarkOrder);
}
