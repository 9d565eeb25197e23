/*
 * Declares deleting a quick note by id as the initiating user, with a response that carries no
 * payload.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.QuickNote.Interfaces
{
    public interface IDeleteQuickNoteInteractor
    {
        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);
    }
}
