/*
 * Declares creating a quick-note share as the initiating user, returning a QuickNoteShareExisting
 * wrapped in a ServiceLayerResponse.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.Business.QuickNote.Interfaces
{
    public interface ICreateQuickNoteShareInteractor
    {
        Task<ServiceLayerResponse<QuickNoteShareExisting>> Create(QuickNoteShareCreate quickNoteShare, IUserIds initiatingUser);
    }
}
