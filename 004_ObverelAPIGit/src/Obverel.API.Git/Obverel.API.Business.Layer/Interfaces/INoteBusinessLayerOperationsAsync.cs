/*
 * Declares async note operations: fetch one note by ID, list the notes of an issue, and create a
 * note. Creation takes an isFirstNote flag that defaults to false.
 */
using ObveRel.Common;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.DataModels.DTOs;
using System;
using System.Threading.Tasks;

namespace Obverel.BusinessLogic
{
    public interface INoteBusinessLayerOperationsAsync : IDataModelOperationsAsync<Note, ReadNoteDTO>, IDisposable
    {
        Task<ReadNoteDTO> FetchNoteForNoteIDAsync(int noteID);

        Task<QueryResultsContainer<ReadNoteDTO>> GetNotesForIssueNumberAsync(int issueNumber);

        Task<int?> CreateNoteAsync(CreateNoteDTO noteDTO, bool isFirstNote = false);
    }
}
