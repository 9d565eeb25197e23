/*
 * Creates a new authenticated session with a rolling expiry for a known user id. It loads the
 * user, may clear that user's logged-in tracking depending on the license and a single-workstation
 * parameter, and purges expired sessions for all users. It then issues a signed JWT cookie and
 * stores a matching session record. The new session id and expiry instant link the token to the
 * record, so both are written with the same values.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Web.Interfaces;
using Obverel.Domain.Business.Web.Models;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.UserSessions.Orchestrators;

public class UserSessionsCreateRollingOrchestrator : IUserSessionsCreateRollingOrchestrator
{
    private readonly IApplicationLicense _applicationLicense;
    private readonly IUserInteractor _userInteractor;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IDateInteractor _dateInteractor;
    private readonly ICookieInteractor _cookieInteractor;
    private readonly ISessionSigningKeyGetInteractor _sessionSigningKeyGetInteractor;
    private readonly IJwtInteractor _jwtInteractor;
    private readonly IUserSessionInteractor _userSessionInteractor;

    public UserSessionsCreateRollingOrchestrator(
        IApplicationLicense applicationLicense,
        IUserInteractor userInteractor,
        IApplicationParameterInteractor parameterInteractor,
        IDateInteractor dateInteractor,
        ICookieInteractor cookieInteractor,
        ISessionSigningKeyGetInteractor sessionSigningKeyGetInteractor,
        IJwtInteractor jwtInteractor,
        IUserSessionInteractor userSessionInteractor)
    {
        _applicationLicense = applicationLicense;
        _userInteractor = userInteractor;
        _parameterInteractor = parameterInteractor;
        _dateInteractor = dateInteractor;
        _sessionSigningKeyGetInteractor = sessionSigningKeyGetInteractor;
        _cookieInteractor = cookieInteractor;
        _jwtInteractor = jwtInteractor;
        _userSessionInteractor = userSessionInteractor;
    }

    /// <summary>
    /// Throws ArgumentException when the user lookup fails or returns no data; otherwise returns a
    /// valid session that is not waiting for MFA.
    /// </summary>
    public async Task<UserAuthenticatedSession> Create(string userId)
    {
        var user = await GetUser(userId);
        if (user == null)
        {
            throw new ArgumentException($"User '{userId}' not found", nameof(userId));
        }

        var allowOnlySingleUserLogin = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.LimitPortalAccessToOneWorkstation, defaultValue: false, useCache: false);
        // Tracking is removed only on a non-demo license. Agents are always removed, and other
        // users only when the single-workstation limit is off. With the limit on, a non-agent's
        // existing tracking is kept.
        if (!_applicationLicense.IsDemoLicense)
        {
            if (user.IsAgent || !allowOnlySingleUserLogin)
            {
                await _userSessionInteractor.RemoveUserIDFromLoggedInTracking(userId);
            }
        }

        await _userSessionInteractor.RemoveExpiredUserSessionsForAllUsers();

        var sessionId = Guid.NewGuid().ToString("D");

        // The timeout defaults to 120 minutes, so a login at 10:00 UTC yields a 12:00 UTC expiry.
        var validMinutes = _parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.SESSION_TIMEOUT_IN_MINUTES, defaultValue: 120, false);
        var expirationDateUtc = _dateInteractor.GetUtcNow().AddMinutes(validMinutes);
        // The stored record and the returned session use the local-time form of the same instant,
        // while the token and cookie use UTC.
        var expirationDateLocal = _dateInteractor.ToLocalTime(expirationDateUtc);

        CreateJwt(userId, sessionId, expirationDateUtc);

        await _userSessionInteractor.Create(userId, sessionId, true, expirationDateLocal);

        return new UserAuthenticatedSession()
        {
            IsValid = true,
            UserId = userId,
            SessionId = sessionId,
            IsWaitingForMfa = WaitingForMfa.No,
            IsExpirationRolling = true,
            ExpirationDateLocal = expirationDateLocal
        };
    }

    private async Task<User?> GetUser(string userId)
    {
        var response = await _userInteractor.GetById(userId);
        // A failed response is turned into null, so Create reports it as a missing user.
        return response.IsSuccess ? response.Data : null;
    }

    private void CreateJwt(string userId, string sessionId, DateTime expirationDateUtc)
    {
        // The token carries the user id, session id, UTC expiry and a not-waiting-for-MFA flag,
        // and is signed with the key fetched at this call.
        var tokenValue = _jwtInteractor.CreateToken(expirationDateUtc, userId, sessionId, WaitingForMfa.No, _sessionSigningKeyGetInteractor.Get());
        // The cookie expires together with the token, is scoped to the root path, and is marked
        // secure.
        _cookieInteractor.Set(_jwtInteractor.GetCookieName(), tokenValue, expirationDateUtc, "/", isSecure: true);
    }
}
