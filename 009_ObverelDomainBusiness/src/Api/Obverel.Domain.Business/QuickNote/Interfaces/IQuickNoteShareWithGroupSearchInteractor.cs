/*
 * Declares a filtered, paged search of quick-note group shares, run as the initiating user and
 * returned in a PagedServiceLayerResponse.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.QuickNote;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.QuickNote.Interfaces
{
    public interface IQuickNoteShareWithGroupSearchInteractor
    {
        Task<PagedServiceLayerResponse<QuickNoteShareWithGroup>> GetPaged(QuickNoteShareWithGroupFilter filter,
            IUserIds initiatingUser);
    }
}
