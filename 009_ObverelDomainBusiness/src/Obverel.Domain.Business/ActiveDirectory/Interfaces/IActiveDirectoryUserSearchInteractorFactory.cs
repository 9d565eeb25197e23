/*
 * Creates a user search interactor for a server ID; the result may be null.
 */
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IActiveDirectoryUserSearchInteractorFactory
    {
        Task<ActiveDirectoryUserSearchInteractor?> FromServerIdAsync(int serverId);
    }
}
