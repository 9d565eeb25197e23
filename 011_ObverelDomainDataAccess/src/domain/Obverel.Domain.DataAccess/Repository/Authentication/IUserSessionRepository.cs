/*
 * Declares user session storage keyed by user id and session id: fetching, checking for unexpired
 * sessions, creating with a fixed or rolling expiry, and removing sessions per session, per user,
 * for expired ones or all of them. Sticky MFA can be cleared per user or for everyone.
 */
using Obverel.Domain.Models.Authentication;

namespace Obverel.Domain.DataAccess.Repository;

public interface IUserSessionRepository
{
    Task<UserSession?> GetByUserIdAndSessionId(
        string userId,
        string sessionId);

    Task<bool> DoesSpecificUnexpiredUserSessionExist(
        string userId,
        string sessionId);

    Task<bool> DoesAnyUnexpiredUserSessionExist(string userId);

    /// <summary>
    /// Takes a minute offset from now, whereas Create and UpdateRollingExpirationDate take an
    /// absolute DateTime.
    /// </summary>
    Task SetUserSessionExpiration(
        string userId,
        string sessionId,
        int minutesFromNowToExpire);

    Task Create(
        string userId,
        string sessionId,
        bool isExpirationRolling,
        DateTime expiration);

    Task UpdateRollingExpirationDate(
        string userId,
        string sessionId,
        DateTime expirationDate);

    Task RemoveUserSessions(string userId);

    Task RemoveSession(string sessionId);

    Task RemoveExpiredUserSessionsForAllUsers();

    Task RemoveAllSessions();

    Task RemoveUserStickyMfa(string userId);

    Task RemoveAllStickyMfa();

    Task<string?> GetActiveSessionIdForUser(string userId);
}
