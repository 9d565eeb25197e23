/*
 * Declares logged-in tracking keyed by user and session ID: creating and checking sessions, moving
 * expirations, removing by user, session or expiry, and finding a user's session.
 */
using Obverel.Domain.Models.Authentication;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IUserSessionInteractor
{
    Task<bool> IsUserCurrentlyLoggedInForSession(
        string userID, string sessionID);

    Task UpdateUserIdSessionTracking(string userID,
                                     string sessionID,
                                     int minutesFromNowToExpire);

    /// <summary>
    /// Create takes an absolute expiration plus a rolling flag; UpdateRollingExpirationDate later
    /// moves that date for one user's session.
    /// </summary>
    Task Create(string userID, string sessionID, bool isExpirationRolling, DateTime expiration);

    Task UpdateRollingExpirationDate(string userId, string sessionId, DateTime expirationDate);

    Task RemoveUserIDFromLoggedInTracking(string userID);

    Task RemoveSessionFromLoggedInTracking(string sessionID);

    Task RemoveExpiredUserSessionsForAllUsers();

    Task<string?> GetActiveSessionIdForUser(string userID);

    Task<UserSession?> GetByUserIdAndSessionId(string userId, string sessionId);
}
