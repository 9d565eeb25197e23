/*
 * Declares fetching a user's version notification and recording a dismissed version string. The
 * dismissal takes both an IUserIds and a separate initiating user ID string.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.VersionNotifications;
using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.VersionNotifications.Interfaces;

public interface IVersionNotificationInteractor
{
    Task<ServiceLayerResponse<VersionNotification>> GetVersionNotificationForUser(IUserIds user);
    Task<ServiceLayerResponse> SetDismissedVersionNotification(IUserIds user, string dismissedVersion, string initiatingUserId);
}
