/*
 * Extends the current user's session when it is close to expiry or already marked rolling. Refresh
 * reads the session through the get-current orchestrator and returns it unchanged when invalid.
 * Otherwise it compares the minutes left against the configured session timeout. When it extends,
 * it first writes a new JWT cookie with the new UTC expiry, then stores the matching local expiry
 * through the session interactor, so cookie and stored session end together.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Web.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;

namespace Obverel.Domain.Business.Authentication.UserSessions.Orchestrators
{
    public class UserSessionsRefreshOrchestrator : IUserSessionsRefreshOrchestrator
    {
        private readonly IUserSessionsGetCurrentOrchestrator _userSessionsGetCurrentOrchestrator;
        private readonly IApplicationParameterInteractor _parameterInteractor;
        private readonly IDateInteractor _dateInteractor;
        private readonly ICookieInteractor _cookieInteractor;
        private readonly ISessionSigningKeyGetInteractor _sessionSigningKeyGetInteractor;
        private readonly IJwtInteractor _jwtInteractor;
        private readonly IUserSessionInteractor _userSessionInteractor;

        public UserSessionsRefreshOrchestrator(
            IUserSessionsGetCurrentOrchestrator userSessionsGetCurrentOrchestrator,
            IApplicationParameterInteractor parameterInteractor,
            IDateInteractor dateInteractor,
            ICookieInteractor cookieInteractor,
            ISessionSigningKeyGetInteractor sessionSigningKeyGetInteractor,
            IJwtInteractor jwtInteractor,
            IUserSessionInteractor userSessionInteractor
        )
        {
            _userSessionsGetCurrentOrchestrator = userSessionsGetCurrentOrchestrator;
            _parameterInteractor = parameterInteractor;
            _dateInteractor = dateInteractor;
            _sessionSigningKeyGetInteractor = sessionSigningKeyGetInteractor;
            _cookieInteractor = cookieInteractor;
            _jwtInteractor = jwtInteractor;
            _userSessionInteractor = userSessionInteractor;
        }

        /// <summary>
        /// Returns a new session object; on the extend path its ExpirationDateLocal is the new time
        /// and IsExpirationRolling is true.
        /// </summary>
        public async Task<UserAuthenticatedSession> Refresh()
        {
            var session = await _userSessionsGetCurrentOrchestrator.Get();
            if (!session.IsValid)
            {
                return session;
            }

            bool isExpirationRolling = session.IsExpirationRolling;
            var sessionExpirationDateLocal = session.ExpirationDateLocal;
            var sessionExpirationDateUtc = _dateInteractor.ToUniversalTime(sessionExpirationDateLocal);
            // This is negative when the stored expiry has already passed, which still meets the
            // check below and triggers an extension.
            var roughMinutesUntilExpiration = (sessionExpirationDateUtc - _dateInteractor.GetUtcNow()).TotalMinutes;
            // The session timeout parameter, 120 when unset, serves both as the threshold for
            // extending and as the length of the new lifetime.
            var roughMinutesSincePreviousRefresh = _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.SESSION_TIMEOUT_IN_MINUTES, 120, false);


            // Example with a 120-minute timeout: an expiry 90 minutes away gives 90 <= 120, so the
            // session becomes rolling and is extended; one 200 minutes away is kept unless already
            // rolling.
            if (roughMinutesUntilExpiration <= roughMinutesSincePreviousRefresh)
            {
                isExpirationRolling = true;
            }
            if (isExpirationRolling)
            {
                // Counts from now, not from the old expiry, so each extension resets the lifetime
                // to the full timeout.
                sessionExpirationDateUtc = _dateInteractor.GetUtcNow().AddMinutes(roughMinutesSincePreviousRefresh);
                sessionExpirationDateLocal = _dateInteractor.ToLocalTime(sessionExpirationDateUtc);

                // The token and cookie get the UTC time, while storage gets the local time
                // converted from it.
                UpdateJwt(sessionExpirationDateUtc, session.UserId, session.SessionId, session.IsWaitingForMfa, _sessionSigningKeyGetInteractor.Get());
                await _userSessionInteractor.UpdateRollingExpirationDate(session.UserId, session.SessionId, sessionExpirationDateLocal);
            }

            return new UserAuthenticatedSession()
            {
                IsValid = true,
                UserId = session.UserId,
                SessionId = session.SessionId,
                IsWaitingForMfa = session.IsWaitingForMfa,
                IsExpirationRolling = isExpirationRolling,
                ExpirationDateLocal = sessionExpirationDateLocal,
            };
        }

        /// <summary>
        /// Builds a signed token carrying the session identity, MFA state and expiry, and writes it
        /// under the JWT cookie name with the same expiry.
        /// </summary>
        private void UpdateJwt(DateTime expirationDate, string userId, string sessionId, WaitingForMfa isWaitingForMfa, string signingKey)
        {
            var jwt = _jwtInteractor.CreateToken(expirationDate, userId, sessionId, isWaitingForMfa, signingKey);
            _cookieInteractor.Set(_jwtInteractor.GetCookieName(), jwt, expirationDate, "/", true);
        }
    }
}
