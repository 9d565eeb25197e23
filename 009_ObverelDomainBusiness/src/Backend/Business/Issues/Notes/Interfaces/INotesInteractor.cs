/*
 * Returns the notes that match a NoteFilter as GetNoteDto items, with the initiating user passed
 * alongside.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Notes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Notes.Interfaces
{
    public interface INotesInteractor
    {
        Task<ServiceLayerResponse<IEnumerable<GetNoteDto>>> Get(NoteFilter filter, IUserIds initiatingUser);
    }
}
