/*
 * Resolves the current request's authenticated session from the JWT cookie. Get reads the cookie
 * token and validates it with the session signing key. A token still waiting for MFA comes back as
 * a not-yet-valid session carrying its ids and expiry, without consulting stored sessions.
 * Otherwise the support user id also needs an unexpired passwordless login, and the token's user
 * and session ids must match a stored session whose expiration has not passed. Every failure path
 * returns an invalid session with empty ids rather than throwing.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Web.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Business.Authorization;

namespace Obverel.Domain.Business.Authentication.UserSessions.Orchestrators;

public class UserSessionsGetCurrentOrchestrator : IUserSessionsGetCurrentOrchestrator
{
    private readonly IJwtInteractor _jwtInteractor;
    private readonly ICookieInteractor _cookieInteractor;
    private readonly IUserSessionInteractor _userSessionInteractor;
    private readonly ISessionSigningKeyGetInteractor _sessionSigningKeyGetInteractor;
    private readonly IPasswordlessLoginRepository _passwordlessLoginRepository;
    private readonly IDateInteractor _dateInteractor;

    /// <summary>
    /// Only a user id equal to this value goes through the passwordless-login check in Get; any
    /// other id skips it.
    /// </summary>
    private const string _supportUserId = "Obverel~Support";

    public UserSessionsGetCurrentOrchestrator(
        IJwtInteractor jwtInteractor,
        ICookieInteractor cookieInteractor,
        IUserSessionInteractor userSessionInteractor,
        ISessionSigningKeyGetInteractor sessionSigningKeyGetInteractor,
        IPasswordlessLoginRepository passwordlessLoginRepository,
        IDateInteractor dateInteractor)
    {
        _jwtInteractor = jwtInteractor;
        _cookieInteractor = cookieInteractor;
        _userSessionInteractor = userSessionInteractor;
        _sessionSigningKeyGetInteractor = sessionSigningKeyGetInteractor;
        _passwordlessLoginRepository = passwordlessLoginRepository;
        _dateInteractor = dateInteractor;
    }

    public async Task<UserAuthenticatedSession> Get()
    {
        // Built up front so every early return in this method hands back the same invalid result.
        var invalidUserSession = GenerateInvalidUserAuthenticatedSession();

        var jwtValidation = ValidateJwt();
        if (!jwtValidation.IsValid)
        {
            return invalidUserSession;
        }

        var userId = jwtValidation.Token.UserId;
        var sessionId = jwtValidation.Token.SessionId;
        var waitingForMfa = jwtValidation.Token.IsWaitingForMfa;

        // An MFA-pending token returns here, so neither the support check nor the stored-session
        // lookup runs. The caller gets IsValid false together with the user and session ids and
        // the token's UTC expiry converted to local time.
        if (jwtValidation.Token.IsWaitingForMfa != WaitingForMfa.No)
        {
            return GenerateWaitingForMfaUserAuthenticatedSession(userId, sessionId, waitingForMfa, jwtValidation.Token.ExpirationUtc);
        }

        if (await IsSupportUserWithExpiredToken(userId!))
        {
            return invalidUserSession;
        }

        return await ValidateUserSession(userId!, sessionId, waitingForMfa);
    }

    private ValidationResult ValidateJwt()
    {
        var name = _jwtInteractor.GetCookieName(); 
        var cookie = _cookieInteractor.Get(name);

        // A missing or empty cookie yields Invalid without calling the token validator.
        if (cookie == null || string.IsNullOrEmpty(cookie.Value))
        {
            return ValidationResult.Invalid;
        }

        return _jwtInteractor.ValidateToken(cookie.Value, _sessionSigningKeyGetInteractor.Get());
    }

    private async Task<bool> IsSupportUserWithExpiredToken(string userId)
    {
        if (userId != _supportUserId)
        {
            return false;
        }
        
        // The support user counts as expired when no unexpired passwordless login exists for it,
        // so Get returns the invalid session even though the JWT itself validated.
        var passwordlessToken = await _passwordlessLoginRepository.GetUnexpiredByUserId(_supportUserId);
        return passwordlessToken == null;
    }

    private async Task<UserAuthenticatedSession> ValidateUserSession(string userId, string sessionId, WaitingForMfa isWaitingForMfa)
    {
        var session = await _userSessionInteractor.GetByUserIdAndSessionId(userId, sessionId);
        // The expiration is compared with local now, matching the local-time expiry stored on the
        // record. For example, expiration 10:00 local and now 10:01 gives an invalid session. The
        // returned fields come from the stored record rather than the token, except the MFA flag.
        if (session == null || session.Expiration < _dateInteractor.GetNow())
        {
            return GenerateInvalidUserAuthenticatedSession();
        }

        return new UserAuthenticatedSession
        {
            IsValid = true,
            UserId = session.UserId,
            SessionId = session.SessionId,
            IsWaitingForMfa = isWaitingForMfa,
            IsExpirationRolling = session.IsExpirationRolling,
            ExpirationDateLocal = session.Expiration
        };
    }

    /// <summary>
    /// The expiry is set one minute before local now, so the result already reads as expired; for
    /// example, now 14:30 gives 14:29.
    /// </summary>
    private UserAuthenticatedSession GenerateInvalidUserAuthenticatedSession()
    {
        return new UserAuthenticatedSession
        {
            IsValid = false,
            UserId = "",
            SessionId = "",
            IsWaitingForMfa = WaitingForMfa.No,
            IsExpirationRolling = true,
            ExpirationDateLocal = _dateInteractor.GetNow().AddMinutes(-1)
        };
    }

    private UserAuthenticatedSession GenerateWaitingForMfaUserAuthenticatedSession(string userId, string sessionId, WaitingForMfa waitingForMfa, DateTime expirationUtc)
    {
        return new UserAuthenticatedSession
        {
            IsValid = false,
            UserId = userId,
            SessionId = sessionId,
            IsWaitingForMfa = waitingForMfa,
            IsExpirationRolling = true,
            ExpirationDateLocal = _dateInteractor.ToLocalTime(expirationUtc)
        };
    }

    private static bool IsSupportUser(string? userId)
    {
        return userId == _supportUserId;
    }
}
