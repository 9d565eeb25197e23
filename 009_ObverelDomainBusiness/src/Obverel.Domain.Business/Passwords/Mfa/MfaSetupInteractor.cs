/*
 * Changes a user's MFA method. Authenticator setup takes two calls: StartTotpSetup creates a key,
 * then ValidateTotpCodeForSetup checks a code against that key id and saves the Authenticator
 * status with it. Other paths switch to email after validating an emailed code, switch to email
 * directly, remove MFA, or issue backup codes. Every public method first allows the user acting on
 * themselves or a caller with the UserEditMfa claim. Before a status is written,
 * SendUpdateNotificationToUser reads the stored status so the notification carries the old and new
 * values. Exceptions are logged and returned as Error info.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Notifications.Interfaces;
using Obverel.Domain.Business.Passwords.Mfa.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.MFA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Passwords.Mfa
{
    public class MfaSetupInteractor : IMfaSetupInteractor
    {
        private readonly ILogger<MfaSetupInteractor> _logger;
        /// <summary>
        /// Creates TOTP keys and backup codes and checks TOTP codes against a key id.
        /// </summary>
        private readonly IOtpGenerator _otpGenerator;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly IUserRepository _userRepository;
        private readonly IMfaNotification _notifications;
        private readonly IUserTotpBackupCodeRepository _userTotpBackupCodeRepository;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        /// <summary>
        /// Checks emailed one-time codes.
        /// </summary>
        private readonly IMfaValidator _mfaValidator;

        public MfaSetupInteractor(
            ILogger<MfaSetupInteractor> logger,
            IOtpGenerator otpGenerator,
            IEntityClaimsAuthorizer entityClaimsAuthorizer,
            IUserRepository userRepository,
            IMfaNotification notifications,
            IUserTotpBackupCodeRepository userTotpBackupCodeRepository,
            IApplicationParameterInteractor applicationParameterInteractor,
            IMfaValidator mfaValidator)
        {
            _logger = logger;
            _otpGenerator = otpGenerator;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
            _userRepository = userRepository;
            _notifications = notifications;
            _userTotpBackupCodeRepository = userTotpBackupCodeRepository;
            _applicationParameterInteractor = applicationParameterInteractor;
            _mfaValidator = mfaValidator;
        }

        /// <summary>
        /// Returns the generated key response unchanged; nothing is stored on the user here, and
        /// the key id from it is what ValidateTotpCodeForSetup later expects.
        /// </summary>
        public async Task<ServiceLayerResponse<NewTotpKeyResponse>> StartTotpSetup(string userId, IUserIds initiatingUser)
        {
            try
            {
                // Only the user number is needed here, since no email or notification is involved.
                var userNbr = await _userRepository.GetUserNumber(userId);
                if (await CanEditUserMfa(userId, userNbr, initiatingUser))
                {
                    return await _otpGenerator.GenerateTotpKey();
                }
                else
                {
                    return new ServiceLayerResponse<NewTotpKeyResponse>()
                        .AddInfo<Unauthorized>("User is not authorized to edit other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred setting up MFA for user {userId} by user {initiatingUser}", ex, userId, initiatingUser);
                return new ServiceLayerResponse<NewTotpKeyResponse>().AddInfo<Error>("A problem occurred setting up MFA for user");
            }
        }

        /// <summary>
        /// The claim defaults to UserEditMfa; self-edits skip the authorizer because of the
        /// short-circuit.
        /// </summary>
        private async Task<bool> CanEditUserMfa(string userId, int userNbr, IUserIds initiatingUser, EntityClaim claim = EntityClaim.UserEditMfa) =>
            userId == initiatingUser.Id ||
            await _entityClaimsAuthorizer.Authorize(EntityType.User, claim, userNbr.ToString(), initiatingUser);

        /// <summary>
        /// Authorizes the caller, then validates the code and saves it through ValidateAndSaveCode.
        /// A wrong code returns false data, not an error.
        /// </summary>
        public async Task<ServiceLayerResponse<bool>> ValidateTotpCodeForSetup(string userId, string code, Guid keyId, IUserIds initiatingUser)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                if (await CanEditUserMfa(userId, user.UserNumber, initiatingUser))
                {
                    return await ValidateAndSaveCode(user, code, keyId, initiatingUser.Id);
                }
                else
                {
                    return new ServiceLayerResponse<bool>()
                        .AddInfo<Unauthorized>("User is not authorized to edit other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred setting up MFA for user {userId} by user {initiatingUser}", ex, userId, initiatingUser.Id);
                return new ServiceLayerResponse<bool>().AddInfo<Error>("A problem occurred setting up MFA for user");
            }
        }

        /// <summary>
        /// Confirms email MFA by checking an emailed code before the status is changed to Email.
        /// </summary>
        public async Task<ServiceLayerResponse<bool>> ValidateEmailOtpCodeForSetup(string userId, string code, IUserIds initiatingUser)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                if (await CanEditUserMfa(userId, user.UserNumber, initiatingUser))
                {
                    // An in-memory settings object with status Email is built for the validator
                    // instead of loading the stored settings, whose status may still be something
                    // else.
                    var settings = new MfaSettings
                    {
                        UserNbr = user.UserNumber,
                        MfaStatus = MfaStatus.Email
                    };

                    if (await _mfaValidator.ValidateEmail(code, settings))
                    {
                        // The notification must come before SetMfaStatus, because it reads the
                        // stored status as the old value; reversed, old and new would both be
                        // Email.
                        await SendUpdateNotificationToUser(user, MfaStatus.Email, initiatingUser.Id);
                        await _userRepository.SetMfaStatus(user.UserNumber, MfaStatus.Email, null, initiatingUser.Id);
                        return new ServiceLayerResponse<bool>(true);
                    }
                    else
                    {
                        return new ServiceLayerResponse<bool>(false);
                    }
                }
                else
                {
                    return new ServiceLayerResponse<bool>()
                        .AddInfo<Unauthorized>("User is not authorized to edit other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred setting up MFA for user {userId} by user {initiatingUser}", ex, userId, initiatingUser.Id);
                return new ServiceLayerResponse<bool>().AddInfo<Error>("A problem occurred setting up MFA for user");
            }
        }

        /// <summary>
        /// Saves the Authenticator status only when the generator confirms the code for the given
        /// key id.
        /// </summary>
        private async Task<ServiceLayerResponse<bool>> ValidateAndSaveCode(User user, string code, Guid keyId, string initiatingUserId)
        {
            var response = await _otpGenerator.ValidateTotpCode(keyId, code);

            // A null response or null Data counts as a failed code.
            if (response?.Data ?? false)
            {
                await SendUpdateNotificationToUser(user, MfaStatus.Authenticator, initiatingUserId);
                // The key id is stored with the status so later logins can be checked against this
                // key.
                await _userRepository.SetMfaStatus(user.UserNumber, MfaStatus.Authenticator, keyId, initiatingUserId);

                return new ServiceLayerResponse<bool>(true);
            }
            else
            {
                return new ServiceLayerResponse<bool>(false);
            }
        }

        /// <summary>
        /// Reads the currently stored status as the previous value and passes it, the new status,
        /// the user's email and the initiating user to the notification.
        /// </summary>
        private async Task SendUpdateNotificationToUser(User user, MfaStatus newStatus, string initiatingUserId)
        {
            var storedSettings = await _userRepository.GetUserMfaSettings(user.UserNumber);
            await _notifications.OnMfaChanged(user.Id, storedSettings.MfaStatus, newStatus, user.Email, initiatingUserId);
        }

        /// <summary>
        /// Backup codes are issued only to users whose stored status is Authenticator; other
        /// statuses get Unauthorized info with a setup message.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<string>>> GenerateBackupCodes(string userId, IUserIds initiatingUser)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                if (await CanEditUserMfa(userId, user.UserNumber, initiatingUser))
                {
                    var mfaSettings = await _userRepository.GetUserMfaSettings(user.UserNumber);
                    if (mfaSettings.MfaStatus != MfaStatus.Authenticator)
                    {
                        return new ServiceLayerResponse<IEnumerable<string>>()
                            .AddInfo<Unauthorized>("Setup authenticator MFA before generating backup codes.");
                    }

                    // Old and new status are the same here, since only the codes change, and the
                    // user is notified before the new codes are generated.
                    await _notifications.OnMfaChanged(user.Id, mfaSettings.MfaStatus, mfaSettings.MfaStatus, user.Email, initiatingUser.Id);
                    return await _otpGenerator.GenerateBackupCodes(user.UserNumber);
                }
                else
                {
                    return new ServiceLayerResponse<IEnumerable<string>>()
                        .AddInfo<Unauthorized>("User is not authorized to edit other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred setting up MFA for user {userId} by user {initiatingUser}", ex, userId, initiatingUser.Id);
                return new ServiceLayerResponse<IEnumerable<string>>().AddInfo<Error>("A problem occurred setting up MFA for user");
            }
        }

        /// <summary>
        /// Switches the user to email MFA without checking a code, unlike
        /// ValidateEmailOtpCodeForSetup, and removes any backup codes.
        /// </summary>
        public async Task<ServiceLayerResponse> EnableEmailMfa(string userId, IUserIds initiatingUser)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                if (await CanEditUserMfa(userId, user.UserNumber, initiatingUser))
                {
                    await SendUpdateNotificationToUser(user, MfaStatus.Email, initiatingUser.Id);
                    await _userRepository.SetMfaStatus(user.UserNumber, MfaStatus.Email, null, initiatingUser.Id);
                    // Backup codes are deleted after the status change to Email.
                    await _userTotpBackupCodeRepository.DeleteAllCodes(user.UserNumber);

                    return new ServiceLayerResponse();
                }
                else
                {
                    return new ServiceLayerResponse()
                        .AddInfo<Unauthorized>("User is not authorized to edit other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred setting up MFA for user {userId} by user {initiatingUser}", ex, userId, initiatingUser.Id);
                return new ServiceLayerResponse().AddInfo<Error>("A problem occurred setting up MFA for user");
            }
        }

        /// <summary>
        /// Turns MFA off and deletes backup codes, unless the system requires MFA.
        /// </summary>
        public async Task<ServiceLayerResponse> RemoveMfa(string userId, IUserIds initiatingUser)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                if (await CanEditUserMfa(userId, user.UserNumber, initiatingUser))
                {
                    var applicationFeatures = await _applicationParameterInteractor.GetApplicationFeatureState();

                    // Checked before any notification or write, so a refused request leaves the
                    // stored settings and codes untouched.
                    if (applicationFeatures.RequireMfa)
                    {
                        return new ServiceLayerResponse().AddInfo<Unauthorized>("MFA is required");
                    }

                    // Sent before the write so the stored status is still the old one.
                    await SendUpdateNotificationToUser(user, MfaStatus.Disabled, initiatingUser.Id);

                    await _userRepository.SetMfaStatus(user.UserNumber, MfaStatus.Disabled, null, initiatingUser.Id);
                    await _userTotpBackupCodeRepository.DeleteAllCodes(user.UserNumber);

                    return new ServiceLayerResponse();
                }
                else
                {
                    return new ServiceLayerResponse()
                        .AddInfo<Unauthorized>("User is not authorized to edit other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred setting up MFA for user {userId} by user {initiatingUser}", ex, userId, initiatingUser.Id);
                return new ServiceLayerResponse().AddInfo<Error>("A problem occurred setting up MFA for user");
            }
        }
    }
}
