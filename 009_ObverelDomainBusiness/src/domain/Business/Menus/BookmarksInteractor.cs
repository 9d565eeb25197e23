/*
 * Manages a user's bookmarks on top of the injected repository, keying every call by user id.
 * Reads come back sorted by Order. Saves trim text and URL lengths and assign an id before handing
 * the bookmark to the repository. Deletes are skipped for the empty Guid. Reordering puts the
 * requested ids first and then appends the user's other bookmarks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Menus.interfaces;
using Obverel.Domain.DataAccess.Repository.Menus.interfaces;
using Obverel.Domain.Models.Menus;

namespace Obverel.Domain.Business.Menus;

public class BookmarksInteractor : IBookmarksInteractor
{
    private readonly IBookmarksRepository _bookmarksRepository;

    public BookmarksInteractor(IBookmarksRepository bookmarksRepository)
    {
        _bookmarksRepository = bookmarksRepository;
    }

    public async Task<IEnumerable<UserBookmark>> GetBookmarksForUser(string userId)
    {
        var bookmarks = await _bookmarksRepository.GetForUser(userId);
        return bookmarks.OrderBy(b => b.Order);
    }

    public Task<Guid> SaveBookmark(string userId, UserBookmark bookmark)
    {
        if (bookmark != null)
        {
            // An empty Text takes the Url so the bookmark still has a label; the text is then
            // capped at 100 characters and the Url at 2048.
            if (bookmark.Text == "")
                bookmark.Text = bookmark.Url;

            if (bookmark.Text.Length > 100)
                bookmark.Text = bookmark.Text.Substring(0, 100);

            if (bookmark.Url?.Length > 2048)
                bookmark.Url = bookmark.Url.Substring(0, 2048);

            // A new bookmark gets its id here, so the repository always receives a non-empty id.
            if (bookmark.Id == Guid.Empty)
            {
                bookmark.Id = Guid.NewGuid();
            }
            return _bookmarksRepository.Save(userId, bookmark);
        }
        // A null bookmark saves nothing and yields Guid.Empty.
        return Task.FromResult(Guid.Empty);
    }

    public Task Delete(string userId, Guid id)
    {
        return id != Guid.Empty ? 
            _bookmarksRepository.Delete(userId, id) : 
            Task.CompletedTask;
    }

    public async Task<IEnumerable<UserBookmark>> Reorder(string userId, List<Guid> bookmarkOrder)
    {
        var bookmarks = await _bookmarksRepository.GetForUser(userId);
        // Example: stored A (Order 1), B (2), C (3) with request [C] gives leftovers A, B in
        // stored order, so [C, A, B] is saved.
        IEnumerable<Guid> leftOversBookmarks = bookmarks.OrderBy(x => x.Order).Where(x => !bookmarkOrder.Contains(x.Id)).Select(x => x.Id);
        List<Guid> bookmarksToSave = bookmarkOrder.Concat(leftOversBookmarks).ToList();
        return await _bookmarksRepository.Reorder(userId, bookmarksToSave);
    }
}
