/*
 * Wraps the user session repository so that callers can record, extend, query and remove login
 * sessions. Most methods forward straight to the repository with the same arguments. The one with
 * its own logic is IsUserCurrentlyLoggedInForSession. For the user whose ID equals _supportUserId,
 * it also requires an active token in the support user repository.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.SupportUser.Interfaces;
using Obverel.Domain.Models.Authentication;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Licensing
{
    public class UserSessionInteractor : IUserSessionInteractor
    {
        private readonly IUserSessionRepository _userSessionRepository;

        private readonly ISupportUserRepository _supportUserRepository;

        private ILogger<UserSessionInteractor> _logger;

        /// <summary>
        /// User ID whose sessions count as logged in only while the support user repository reports
        /// an active token.
        /// </summary>
        private const string _supportUserId = "Obverel~Support";

        public UserSessionInteractor(IUserSessionRepository userSessionRepository, ILogger<UserSessionInteractor> logger, ISupportUserRepository supportUserRepository)
        {
            _userSessionRepository = userSessionRepository;
            _logger = logger;
            _supportUserRepository = supportUserRepository;
        }

        /// <inheritdoc/>
        public async Task UpdateUserIdSessionTracking(string userID, string sessionID, int minutesFromNowToExpire)
        {
            await _userSessionRepository.SetUserSessionExpiration(userID, sessionID, minutesFromNowToExpire);
        }

        /// <inheritdoc/>
        public async Task Create(string userID, string sessionID, bool isExpirationRolling, DateTime expiration)
        {
            await _userSessionRepository.Create(userID, sessionID, isExpirationRolling, expiration);
        }

        /// <inheritdoc/>
        public async Task UpdateRollingExpirationDate(string userId, string sessionId, DateTime expirationDate)
        {
            await _userSessionRepository.UpdateRollingExpirationDate(userId, sessionId, expirationDate);
        }

        /// <inheritdoc/>
        public async Task<bool> IsUserCurrentlyLoggedInForSession(string userID, string sessionID)
        {
            // Starts from whether an unexpired session with this exact user and session ID exists;
            // a missing or expired session returns false with no further lookups.
            var doesSessionExist = await _userSessionRepository.DoesSpecificUnexpiredUserSessionExist(userID, sessionID);

            if (doesSessionExist)
            {
                // The || short-circuits, so the support repository is queried only for the
                // _supportUserId user. For example, an ordinary user with a live session gives
                // true, while the support user with a live session but no active token gives
                // false.
                var hasSpecialToken = userID != _supportUserId ||
                         await _supportUserRepository.DoesActiveTokenExist();

                doesSessionExist = hasSpecialToken;
            }

            return doesSessionExist;
        }

        /// <inheritdoc/>
        public async Task RemoveUserIDFromLoggedInTracking(string userID)
        {
            await _userSessionRepository.RemoveUserSessions(userID);
        }

        /// <inheritdoc/>
        public async Task RemoveSessionFromLoggedInTracking(string sessionId)
        {
            // Removes one session by its ID alone, unlike RemoveUserIDFromLoggedInTracking, which
            // removes every session of a user.
            await _userSessionRepository.RemoveSession(sessionId);
        }

        /// <inheritdoc/>
        public async Task RemoveExpiredUserSessionsForAllUsers()
        {
            await _userSessionRepository.RemoveExpiredUserSessionsForAllUsers();
        }

        /// <inheritdoc/>
        public async Task<string> GetActiveSessionIdForUser(string userId)
        {
            return await _userSessionRepository.GetActiveSessionIdForUser(userId);
        }

        /// <inheritdoc/>
        public async Task<UserSession> GetByUserIdAndSessionId(string userId, string sessionId)
        {
            return await _userSessionRepository.GetByUserIdAndSessionId(userId, sessionId);
        }
    }
}
