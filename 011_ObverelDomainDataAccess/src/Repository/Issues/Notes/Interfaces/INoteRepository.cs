using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Notes;

namespace Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces
{
    /// <summary>
    /// Create and CreateMany also take initiatingUserId, which their doc comments do not list. Only
    /// CreateMany exposes allowHtml, and it defaults to false. Update takes only the DTO, and
    /// Delete takes only the note id, with no user argument.
    /// </summary>
    public interface INoteRepository : IExistingEntityRepository<int>
    {
        /// <summary>
        /// Gets notes based on the filter provided
        /// </summary>
        /// <param name="filter">Parameters for filtering which Notes to pull.</param>
        /// <returns></returns>
        Task<IEnumerable<GetNoteDto>> Get (NoteFilter filter);

        /// <summary>
        /// Creates a new Note.
        /// </summary>
        /// <param name="note">The Note to save to the datasource.</param>
        /// <returns>The 'id' of the new Note.</returns>
        Task<int> Create(Note note, string initiatingUserId);

        /// <summary>
        /// Creates multiple new Notes.
        /// </summary>
        /// <param name="notes">The Notes to save to the datasource.</param>
        /// <returns>An IEnumerable list containing the 'id' numbers of the new Notes.</returns>
        Task<IEnumerable<int>> CreateMany(IEnumerable<Note> notes, string initiatingUserId, bool allowHtml = false);

        /// <summary>
        /// Updates an existing note.
        /// </summary>
        /// <param name="note">The note to update.</param>
        /// <returns></returns>
        Task Update(UpdateNoteDto note);

        /// <summary>
        /// Delete a note
        /// </summary>
        /// <param name="id">ID of the note to delete</param>
        /// <returns></returns>
        Task Delete(int id);
    }
}
