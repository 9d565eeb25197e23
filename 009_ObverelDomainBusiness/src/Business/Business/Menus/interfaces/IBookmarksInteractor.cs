/*
 * Declares per-user bookmark storage: list, save returning the bookmark's Guid, delete by Guid,
 * and reorder from a Guid list.
 */
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus.interfaces;

public interface IBookmarksInteractor
{
    Task<IEnumerable<UserBookmark>> GetBookmarksForUser(string userId);

    Task<Guid> SaveBookmark(string userId, UserBookmark bookmark);

    Task Delete(string userId, Guid id);

    Task<IEnumerable<UserBookmark>> Reorder(string userId, List<Guid> bookmarkOrder);
}
