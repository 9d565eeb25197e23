using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface ISessionManager
{
    /// <summary>
    /// Removes all sessions for a single user
    /// </summary>
    /// <remarks>
    /// This will also log out the user on every device.
    /// </remarks>
    Task<ServiceLayerResponse> RemoveAllForUser(string userId, IUserIds initiatingUser);

    /// <summary>
    /// Removes all sessions for all users
    /// </summary>
    /// <remarks>
    /// This will also log out all users on all devices
    /// </remarks>
    Task<ServiceLayerResponse> RemoveAll(IUserIds initiatingUser);
}
