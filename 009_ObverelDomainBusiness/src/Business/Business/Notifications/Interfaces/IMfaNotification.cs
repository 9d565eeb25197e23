using Obverel.Domain.Models.Mfa;

namespace Obverel.Domain.Business.Notifications.Interfaces;

public interface IMfaNotification
{
    /// <summary>
    /// Handles triggering the actions that must occur when the MFA status of a user is changed.
    /// </summary>
    /// <param name="userId">The ID of the user</param>
    /// <param name="oldStatus">The old MFA status of the user</param>
    /// <param name="newStatus">The new MFA status of the user</param>
    /// <param name="email">The email of the user</param>
    /// <param name="initiatingUser">The ID of the user that triggered the status change</param>
    Task OnMfaChanged(string userId, MfaStatus oldStatus, MfaStatus newStatus, string email, string initiatingUser);

    /// <summary>
    /// Handles the resetting process of an MFA process when a user fails it.
    /// </summary>
    /// <param name="userId">The ID of the user</param>
    /// <param name="email">The email of the user</param>
    /// <param name="ipAddress">What IP address the failed MFA originated from</param>
    /// <param name="attemptDateUtc">What date the attempt happened</param>
    Task OnFailedMfa(string userId, string email, string ipAddress, DateTime attemptDateUtc);

    Task OnMfaLockedOut(string userId, string email);
}
