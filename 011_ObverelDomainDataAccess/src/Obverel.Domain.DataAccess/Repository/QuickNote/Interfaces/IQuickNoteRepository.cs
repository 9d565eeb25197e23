/*
 * Searches, creates, updates, deletes and fetches quick notes, with the initiating user's ID
 * passed to each call. Create and update hand back the resulting note.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;

public interface IQuickNoteRepository
{
    Task<Paged<QuickNoteExisting>> Search(QuickNoteFilter filter, string initiatingUserId);

    Task<QuickNoteExisting> Create(QuickNoteCreate quickNote, string initiatingUserId);

    Task <QuickNoteExisting> Update(QuickNoteUpdate quickNote, string initiatingUserId);

    Task Delete(int id, string initiatingUserId);

    Task <QuickNoteExisting> GetById(int id, string initiatingUserId);
}
