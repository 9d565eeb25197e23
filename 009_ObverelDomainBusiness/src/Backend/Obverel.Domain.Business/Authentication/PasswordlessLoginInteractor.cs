/*
 * Exchanges a one-time passwordless login token, given as a GUID string, for a signed-in session
 * and returns the URL the caller should redirect to. Login parses the token, revokes expired
 * tokens, resolves the token to a user ID, checks the feature switch and the user's account flags,
 * and then hands off to SetUserAsAuthenticated. That method either starts an OTP challenge and
 * creates an MFA-pending session, or creates a rolling or non-rolling session and runs post-login
 * processing. The support user ID bypasses the feature switch, token revocation, MFA and
 * non-rolling sessions. Any failure, including a thrown exception, comes back as a
 * ServiceLayerResponse carrying an Error info instead of propagating.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Passwords.Mfa.Interfaces;
using Obverel.Domain.Business.Web.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Authentication;

public class PasswordlessLoginInteractor : IPasswordlessLoginInteractor
{
    private readonly IPostLoginProcess _postLoginProcess;
    private readonly IPasswordlessLoginRepository _passwordlessTokenRepository;
    private readonly IUserRepository _userRepository;
    private readonly IApplicationLicense _applicationLicense;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly IMfaInteractor _mfaInteractor;
    private readonly IClassicAuthenticationOtpInteractor _classicAuthenticationOtpInteractor;
    private readonly IBrowserFingerprintInteractor _browserFingerprintInteractor;
    private readonly ILogger<PasswordlessLoginInteractor> _logger;
    private readonly IUserSessionsCreateMfaOrchestrator _userSessionsCreateMfaOrchestrator;
    private readonly IUserSessionsCreateRollingOrchestrator _userSessionsCreateRollingOrchestrator;
    private readonly IUserSessionsCreateNonRollingOrchestrator _userSessionsCreateNonRollingOrchestrator;
    private readonly IDateInteractor _dateInteractor;

    /// <summary>
    /// IsSupportUser compares against this ID case-insensitively, so any casing of it gets the
    /// support-user treatment.
    /// </summary>
    private const string _supportUser = "Obverel~Support";

    public PasswordlessLoginInteractor(
        IPasswordlessLoginRepository passwordlessTokenRepository,
        IPostLoginProcess postLoginProcess,
        IUserRepository userRepository,
        IApplicationLicense applicationLicense,
        ILogger<PasswordlessLoginInteractor> logger,
        IApplicationParameterInteractor applicationParameterInteractor,
        IMfaInteractor mfaInteractor,
        IClassicAuthenticationOtpInteractor classicAuthenticationOtpInteractor,
        IBrowserFingerprintInteractor browserFingerprintInteractor,
        IUserSessionsCreateMfaOrchestrator userSessionsCreateMfaOrchestrator,
        IUserSessionsCreateRollingOrchestrator userSessionsCreateRollingOrchestrator,
        IUserSessionsCreateNonRollingOrchestrator userSessionsCreateNonRollingOrchestrator,
        IDateInteractor dateInteractor)
    {
        _passwordlessTokenRepository = passwordlessTokenRepository;
        _postLoginProcess = postLoginProcess;
        _userRepository = userRepository;
        _applicationLicense = applicationLicense;
        _logger = logger;
        _applicationParameterInteractor = applicationParameterInteractor;
        _mfaInteractor = mfaInteractor;
        _classicAuthenticationOtpInteractor = classicAuthenticationOtpInteractor;
        _browserFingerprintInteractor = browserFingerprintInteractor;
        _userSessionsCreateMfaOrchestrator = userSessionsCreateMfaOrchestrator;
        _userSessionsCreateRollingOrchestrator = userSessionsCreateRollingOrchestrator;
        _userSessionsCreateNonRollingOrchestrator = userSessionsCreateNonRollingOrchestrator;
        _dateInteractor = dateInteractor;
    }

    /// <summary>
    /// On success Data holds the redirect URL. On failure the response carries "Invalid token",
    /// "Feature is not enabled." or a generic error, because the whole body sits inside try/catch.
    /// </summary>
    public async Task<ServiceLayerResponse<string>> Login(string rawToken, bool isMobile)
    {
        try
        {
            // Any format Guid.TryParse accepts passes this check; a value such as "abc" is
            // rejected before any repository call.
            var isValidToken = Guid.TryParse(rawToken, out var token);
            if (!isValidToken)
            {
                _logger.LogDebug("Attempted to login with token in wrong format. given token: {token}", rawToken);
                return new ServiceLayerResponse<string>().AddInfo<Error>("Invalid token");
            }

            // This runs before the lookup, so the lookup sees the token store after expired tokens
            // have been revoked.
            await _passwordlessTokenRepository.RevokeExpiredTokens();

            var userId = await _passwordlessTokenRepository.GetUserIdForToken(token);

            // The switch is read uncached on every call. A null userId never matches the support
            // ID, so with the switch off an unknown token gets "Feature is not enabled." rather
            // than "Invalid token".
            if (!IsMagicSignInEnabled() && !IsSupportUser(userId))
            {
                _logger.LogWarning("User {userId} attempted magic sign in when disabled", userId);

                return new ServiceLayerResponse<string>().AddInfo<Error>("Feature is not enabled.");
            }

            // A null userId means the token matched no user.
            if (userId == null)
            {
                await _passwordlessTokenRepository.RevokeExpiredTokens();
                _logger.LogDebug("Login token invalid or expired: {token}", rawToken);

                return new ServiceLayerResponse<string>().AddInfo<Error>("Invalid token");
            }

            var user = await _userRepository.GetById(userId);
            // The property pattern also fails when user is null. A missing user, a system user, a
            // user who cannot log in, an inactive user or one with another authentication type all
            // fall through to the rejection below.
            if (user is { IsSystemUser: false, CanLogin: true, IsActive: true, AuthenticationType: (int)UserAuthenticationType.Obverel })
            {
                // Only non-support users have their token revoked on a successful login.
                if (!IsSupportUser(userId))
                {
                    await _passwordlessTokenRepository.RevokeToken(userId);
                }
                // Revocation comes before session creation, so an exception in
                // SetUserAsAuthenticated still leaves the token revoked.
                var redirectUrl = await SetUserAsAuthenticated(user, isMobile);

                _logger.LogDebug("User {userId} successfully logged in with a passwordless token", userId);
                return new ServiceLayerResponse<string>(redirectUrl);
            }

            _logger.LogDebug("Found user ({userId}) for token ({token}) but user cannot login", userId, token);
            // The rejected user's token is revoked by user ID, not by the token value.
            await _passwordlessTokenRepository.RevokeToken(userId);
            return new ServiceLayerResponse<string>().AddInfo<Error>("Invalid token");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error while trying to login with token");
            return new ServiceLayerResponse<string>().AddInfo<Error>("Error while trying to login with token");
        }
    }

    /// <summary>
    /// Returns one of three targets. It returns the login page when the MFA check or the OTP start
    /// reports errors, and the MFA page after an MFA-pending session is created. Otherwise it
    /// returns the post-login URL once a full session exists. The first two get "?mobile=true"
    /// appended when isMobile is set.
    /// </summary>
    private async Task<string> SetUserAsAuthenticated(User user, bool isMobile)
    {
        var loginPage = "login.asp" + (isMobile ? "?mobile=true" : string.Empty);

        if (!IsSupportUser(user.Id))
        {
            // Whether MFA is needed depends on both the user and the current browser fingerprint.
            var mfaResult = await _mfaInteractor.IsMfaNeeded(user.Id, _browserFingerprintInteractor.GetFingerprint());
            if (mfaResult.HasErrors)
            {
                return loginPage;
            }

            if (mfaResult.Data)
            {
                var mfaResponse = await _classicAuthenticationOtpInteractor.BeginMfaProcess(user.UserNumber);
                if (mfaResponse.HasErrors)
                {
                    return loginPage;
                }

                // This branch creates no full session and writes no login history; those happen
                // only on the path below.
                await _userSessionsCreateMfaOrchestrator.Create(user.Id, WaitingForMfa.FromMagicLink);
                return "login/mfa" + (isMobile ? "?mobile=true" : string.Empty);
            }
        }

        // Both parameters are read uncached. The timeout defaults to 30 days, so a login at 10:00
        // UTC gets an expiry of 10:00 UTC thirty days later.
        var useNonRolling = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.SessionNonRollingEnabled, defaultValue: false, useCache: false);
        var nonRollingTimeoutInDays = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.SessionNonRollingTimeoutInDays, defaultValue: 30, useCache: false);

        // The support user always gets a rolling session, even when non-rolling sessions are
        // enabled.
        if (!IsSupportUser(user.Id) && useNonRolling)
        {
            var expirationDateUtc = _dateInteractor.GetUtcNow().AddDays(nonRollingTimeoutInDays);
            await _userSessionsCreateNonRollingOrchestrator.Create(user.Id, expirationDateUtc);
        }
        else
        {
            await _userSessionsCreateRollingOrchestrator.Create(user.Id);
        }

        // Login history is updated only after the session has been created, and then the redirect
        // URL is computed.
        await _postLoginProcess.UpdateAllLoginHistoryForUserAsync(user.Id);
        return await _postLoginProcess.GetAuthenticatedUserRedirectUrl(user.Id, isMobile);
    }

    private bool IsMagicSignInEnabled()
    {
        return _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.PasswordlessLoginEnabled, defaultValue: false, useCache: false);
    }

    /// <summary>
    /// string.Equals returns false for a null userId, so an unresolved token is never treated as
    /// the support user.
    /// </summary>
    private static bool IsSupportUser(string? userId)
    {
        return string.Equals(userId, _supportUser, StringComparison.OrdinalIgnoreCase);
    }
}
