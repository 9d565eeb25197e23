/*
 * Checks a user's MFA code and enforces a lockout after repeated failures. Validate loads the MFA
 * settings, the user and the MFA history, and refuses early when the user is locked out.
 * TryValidate then routes by MfaStatus to an email-code check or to a TOTP-or-backup-code check.
 * Each completed check is appended to history, and the code from each success is kept so a TOTP
 * code cannot be reused. Email and backup codes are stored as hashes, so input is put into dashed
 * form before verifying, and a matched code is deleted.
 */
using System.Text.RegularExpressions;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications.Interfaces;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.Business.Passwords.Mfa.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.MFA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.mfa;
using Obverel.Domain.Models.User;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Logging;
using SecurityDriven.Inferno.Extensions;

namespace Obverel.Domain.Business.Passwords.Mfa;

public class MfaValidator : IMfaValidator
{
    private readonly IApplicationParameterInteractor _parameterRepository;
    private readonly ISecureStorage _secureStorage;
    private readonly IUsersMfaHistoryRepository _usersMfaHistoryRepository;
    private readonly IMfaNotification _mfaNotification;
    private readonly ITotpValidator _totpValidator;
    private readonly IPasswordHasherFactory _passwordHasherFactory;
    private readonly IUserOtpCodesRepository _userOtpCodesRepository;
    private readonly IUserTotpBackupCodeRepository _backupCodeRepository;
    private readonly IUserRepository _userRepository;
    private readonly ILogger<MfaValidator> _logger;
    /// <summary>
    /// Strips every character that is not a letter or digit, so "123 456" becomes "123456".
    /// </summary>
    private static readonly Regex _totpReformat =
        new Regex("[^0-9A-Z]", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Four characters from an alphabet that has no 0, O, I, i, l or o, optionally followed by one
    /// separator from outside that alphabet.
    /// </summary>
    private static readonly string _singleMatchSection = @"([123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghjkmnpqrstuvwxyz]{4})[^123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghjkmnpqrstuvwxyz]?";
    /// <summary>
    /// Anchored and case-sensitive, so it takes exactly twelve alphabet characters with at most
    /// three single separators, e.g. "AbCd-EfGh-JkMn" or "AbCdEfGhJkMn".
    /// </summary>
    private static readonly Regex _backupCodeFormat =
        new Regex($"^{_singleMatchSection}{_singleMatchSection}{_singleMatchSection}$", RegexOptions.Compiled);
    private const int _lockoutLengthInMinutes = 5;
    private const int _maxBadMfaAttempts = 50;

    public MfaValidator(ILogger<MfaValidator> logger, IUserRepository userRepository, IUserTotpBackupCodeRepository backupCodeRepository,
        IUserOtpCodesRepository userOtpCodesRepository, IPasswordHasherFactory passwordHasherFactory, ITotpValidator totpValidator,
        IApplicationParameterInteractor parameterRepository, ISecureStorage secureStorage,
        IUsersMfaHistoryRepository usersMfaHistoryRepository, IMfaNotification mfaNotification)
    {
        _logger = logger;
        _userRepository = userRepository;
        _backupCodeRepository = backupCodeRepository;
        _userOtpCodesRepository = userOtpCodesRepository;
        _passwordHasherFactory = passwordHasherFactory;
        _totpValidator = totpValidator;
        _parameterRepository = parameterRepository;
        _secureStorage = secureStorage;
        _usersMfaHistoryRepository = usersMfaHistoryRepository;
        _mfaNotification = mfaNotification;
    }
    
    /// <summary>
    /// Any exception yields false data. The lockout early return adds an Error info and skips
    /// recording the attempt.
    /// </summary>
    public async Task<ServiceLayerResponse<bool>> Validate(string userId, string mfaCode, BrowserFingerprint browserFingerprint)
    {
        try
        {
            var mfaSettings = await _userRepository.GetUserMfaSettings(userId);
            User user = await _userRepository.GetById(userId);
            var loginHistory = (await _usersMfaHistoryRepository.GetUserMfaHistory(mfaSettings.UserNbr)).ToList();
            if (IsLockedOut(loginHistory)) return new ServiceLayerResponse<bool>(false).AddInfo<Error>("User is locked out.");
            bool isValid = await TryValidate(mfaCode, mfaSettings, user, loginHistory);
            if (!isValid)
            {
                if (IsLockedOut(loginHistory, _maxBadMfaAttempts-1)) // We are at this point based on the latest attempt not being in the history yet
                {
                    await _mfaNotification.OnMfaLockedOut(userId, user.Email);
                }
                else
                {
                    await _mfaNotification.OnFailedMfa(userId, user.Email, browserFingerprint.IpAddress, DateTime.UtcNow);
                }
            }

            // A success stores its code with separators stripped, which HasCodeBeenUsedBefore
            // compares against. A failure stores an empty string.
            await _usersMfaHistoryRepository.AddMfaAttempt(mfaSettings.UserNbr, browserFingerprint.IpAddress, isValid, isValid ? _totpReformat.Replace(mfaCode, "") : "");
            return new ServiceLayerResponse<bool>(isValid);
        }
        catch (Exception e)
        {
            LogAdapter.ErrorFormat(_logger, "A problem occurred while trying validate mfa code for user {user}", e, userId);
            return new ServiceLayerResponse<bool>(false);
        }
    }

    /// <summary>
    /// Only the first code returned is checked, and an empty list gives false. On an unexpired
    /// match, all of the user's email codes are removed, so the code works once.
    /// </summary>
    public async Task<bool> ValidateEmail(string mfaCode, MfaSettings mfaSettings)
    {
        var codesForUser = (await _userOtpCodesRepository.GetCodesForUser(mfaSettings.UserNbr)).ToList();
        if (codesForUser.Any())
        {
            var codeModel = codesForUser.First();
            if (codeModel.ExpirationUtc > DateTimeOffset.UtcNow && IsHashedCodeValid(codeModel, ReformatCode(mfaCode)))
            {
                await _userOtpCodesRepository.RemoveAllCodesForUser(mfaSettings.UserNbr);
                return true;
            }   
        }
        
        return false;
    }

    /// <summary>
    /// Locks out when failures in the last five minutes reach maxBadAttempts and either history has
    /// no success or the first success sits at a list index above maxBadAttempts. With the default
    /// of 50: 50 recent failures and no success lock out, but the same failures with a success at
    /// index 10 do not.
    /// </summary>
    private static bool IsLockedOut(List<UserMfaHistory> loginHistory, int maxBadAttempts = _maxBadMfaAttempts)
    {
        int lastSuccessfulLogin = loginHistory.FindIndex(h => h.WasSuccessful);
        var lockoutDate = DateTime.UtcNow.AddMinutes(-_lockoutLengthInMinutes);
        return loginHistory.Count(h => h.AttemptDateUtc > lockoutDate && !h.WasSuccessful) >= maxBadAttempts && (lastSuccessfulLogin > maxBadAttempts || lastSuccessfulLogin < 0);
    }

    /// <summary>
    /// Any other status fails validation.
    /// </summary>
    private async Task<bool> TryValidate(string mfaCode, MfaSettings mfaSettings, User user, IEnumerable<UserMfaHistory> loginHistory)
    {
        switch (mfaSettings.MfaStatus)
        {
            case MfaStatus.NotSetUp:
                return await ValidateDisabled(mfaCode, mfaSettings, user);

            case MfaStatus.Email:
                return await ValidateEmail(mfaCode, mfaSettings);

            case MfaStatus.Totp:
                return await ValidateTotp(mfaCode, mfaSettings, loginHistory);

            default:
                return false;
        }
    }

    /// <summary>
    /// A user without MFA set up must still pass an email code when MFA is required, outgoing email
    /// is enabled and the user has a non-blank email. Otherwise the check fails. Because of the
    /// &amp;&amp; order, the code lookup runs last.
    /// </summary>
    private async Task<bool> ValidateDisabled(string mfaCode, MfaSettings mfaSettings, User user)
    {
        var appState = await _parameterRepository.GetApplicationFeatureState();
        return appState.RequireMfa &&
               appState.IsOutgoingEmailEnabled &&
               DoesUserHaveEmailSet(user) &&
               await ValidateEmail(mfaCode, mfaSettings);
    }

    private static bool DoesUserHaveEmailSet(User user)
    {
        return !string.IsNullOrWhiteSpace(user?.Email);
    }

    private async Task<bool> ValidateTotp(string mfaCode, MfaSettings mfaSettings, IEnumerable<UserMfaHistory> loginHistory)
    {
        // A code that does not parse as an integer, or a user with no secret id, falls through to
        // the backup-code check.
        if (TryParseTotpCode(mfaCode, out int code) &&
            mfaSettings.TotpSecret != null)
        {
            var result = await _secureStorage.RetrieveAsStringAsync(mfaSettings.TotpSecret.Value);
            // A failed decryption, or a code already recorded as a success, fails without running
            // the TOTP check.
            if (result.WasDecryptionSuccessful && !HasCodeBeenUsedBefore(mfaCode, loginHistory))
            {
                // The secret is stored as RFC Base32 text, so it is decoded back to raw key bytes
                // here.
                return _totpValidator.ValidateTotpCode(result.Data.FromBase32(Base32Config.Rfc), code);
            }
        }
        else if (_backupCodeFormat.IsMatch(mfaCode.Trim()))
        {
            string formattedMfaCode = ReformatCode(mfaCode);
            var backupCodes = await _backupCodeRepository.GetCodesForUser(mfaSettings.UserNbr);
            var backupCode = backupCodes.FirstOrDefault(backupCode => IsHashedCodeValid(backupCode, formattedMfaCode));
            if (backupCode?.Id != null)
            {
                // Deleting the matched hash makes each backup code single use.
                await _backupCodeRepository.RemoveCodeForUser(mfaSettings.UserNbr, backupCode.Id.Value);
                return true;
            }
        }

        return false;
    }
    
    private static bool HasCodeBeenUsedBefore(string mfaCode, IEnumerable<UserMfaHistory> loginHistory)
    {
        var code = _totpReformat.Replace(mfaCode, "");
        return loginHistory.Any(h => h.WasSuccessful && h.Code == code);
    }
    
    /// <summary>
    /// Letters, or a value above int.MaxValue, make the parse fail. Leading zeros are dropped, so
    /// "012345" parses to 12345.
    /// </summary>
    private static bool TryParseTotpCode(string code, out int parsed)
    {
        return int.TryParse(_totpReformat.Replace(code, ""), out parsed);
    }
    
    /// <summary>
    /// The hasher is chosen by the stored HasherId, so a code verifies under the hasher it was
    /// hashed with.
    /// </summary>
    private bool IsHashedCodeValid(HashedPassword hashedCode, string mfaCode)
    {
        return _passwordHasherFactory
            .GetHasherForVersion(hashedCode.HasherId)
            .VerifyPasswordMatches(mfaCode, hashedCode);
    }
    
    /// <summary>
    /// Turns a code in backup format into dashed form, e.g. "abcd efgh jkmn" into "abcd-efgh-jkmn",
    /// which is the form in which generated codes are hashed. Input that does not match comes back
    /// trimmed but otherwise unchanged.
    /// </summary>
    private static string ReformatCode(string backupCode)
    {
        return _backupCodeFormat.Replace(backupCode.Trim(), "$1-$2-$3");
    }
}
