/*
 * Runs the password workflows: emailing reset tokens, checking and redeeming a reset token, and
 * changing a password either for yourself or, from the admin screen, for another user. Each public
 * entry point first loads users through the user repository and checks that they may act,
 * combining application parameters, license permissions and user flags. It then validates the new
 * password and saves it through the password manager. After a save, it resets the target's login
 * attempts and sends a change email; the reset-token path also clears the token. The only state
 * kept is the injected collaborators, so instances hold nothing between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Email.Outgoing;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Authentication.Passwords
{
    public class ChangePasswordProcess : IChangePasswordProcess
    {
        private readonly IActiveDirectoryInteractor _activeDirectoryInteractor;
        private readonly IApplicationLicense _applicationLicense;
        private readonly IPasswordComplexityValidator _passwordComplexityValidator;
        private readonly IPasswordManager _passwordManager;
        private readonly IPasswordNotification _passwordNotification;
        /// <summary>
        /// Only read to learn whether the outgoing mail server is active, as one half of the
        /// email-availability check.
        /// </summary>
        private readonly IOutgoingEmailRepository _emailSettingsRepository;
        private readonly IUserRepository _userRepository;
        private readonly IResetTokenManager _tokenManager;
        private readonly ITracingInteractor _tracingInteractor;
        /// <summary>
        /// Supplies each user's calculated permission dictionary, which is consulted for the
        /// "CanChangePassword" key; the license field above answers the separate question of
        /// whether one user may manage another.
        /// </summary>
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;

        public ChangePasswordProcess(IActiveDirectoryInteractor activeDirectoryInteractor,
            IApplicationLicense applicationLicense,
            IPasswordComplexityValidator passwordComplexityValidator,
            IPasswordManager passwordManager,
            IPasswordNotification passwordNotification,
            IOutgoingEmailRepository emailSettingsRepository,
            IUserRepository userRepository,
            IResetTokenManager tokenManager,
            ITracingInteractor tracingInteractor,
            IApplicationLicenseInteractor applicationLicenseInteractor,
            IApplicationParameterInteractor applicationParameterInteractor)
        {
            _activeDirectoryInteractor = activeDirectoryInteractor;
            _applicationLicense = applicationLicense;
            _passwordComplexityValidator = passwordComplexityValidator;
            _passwordManager = passwordManager;
            _passwordNotification = passwordNotification;
            _emailSettingsRepository = emailSettingsRepository;
            _userRepository = userRepository;
            _tokenManager = tokenManager;
            _tracingInteractor = tracingInteractor;
            _applicationLicenseInteractor = applicationLicenseInteractor;
            _applicationParameterInteractor = applicationParameterInteractor;
        }

        /// <summary>
        /// Every exception from the send path is written to tracing and not rethrown, so callers
        /// cannot tell from this call whether any email was sent.
        /// </summary>
        public async Task SendResetTokenForUserAsync(string userId, ResetTokenContext context = ResetTokenContext.ForgotPassword)
        {
            try
            {
                await TrySendResetTokenForUserAsync(userId, context);
            }
            catch (Exception ex)
            {
                _tracingInteractor.WriteExceptionEvent(ex);
            }
        }

        /// <summary>
        /// A token counts as valid only when the latest valid token found matches the given value
        /// exactly and its owner still passes the per-user eligibility check; a missing token or
        /// any exception gives false.
        /// </summary>
        public async Task<bool> IsResetTokenValidAsync(Guid resetToken)
        {
            try
            {
                var latestToken = await _tokenManager.GetLatestValidResetTokenOrDefaultAsync(resetToken);
                if (latestToken == null)
                {
                    return false;
                }

                var user = await GetUserFromNbr(latestToken.UserNbr);

                return latestToken.Token == resetToken && await CanUserResetPassword(user);
            }
            catch (Exception ex)
            {
                _tracingInteractor.WriteExceptionEvent(ex);
                return false;
            }
        }

        /// <summary>
        /// A null token returns a bare error with no validation results, without touching storage.
        /// </summary>
        public async Task<PasswordSaveResult> TrySavePasswordForResetToken(Guid? resetToken, string newPassword, string retypePassword)
        {
            return resetToken.HasValue
                ? await SavePasswordForResetToken(resetToken.Value, newPassword, retypePassword)
                : PasswordSaveResult.Error();
        }

        public async Task<PasswordSaveResult> ChangeUserPassword(ChangePasswordModel passwordModel)
        {
            // The admin-screen flag is checked first, so it wins even when the own-password flag
            // is also set; a model with neither flag gets a bare error.
            if (passwordModel.IsAdminScreen)
            {
                return await ChangeOtherUsersPasswordAsync(passwordModel);
            }

            return passwordModel.IsUserChangingOwnPassword
                ? await ChangeCurrentUsersPasswordAsync(passwordModel)
                : PasswordSaveResult.Error();
        }

        /// <summary>
        /// Uses the per-user eligibility rules only; unlike the reset check below, it does not
        /// require an email address or the mail and self-service parameters.
        /// </summary>
        public async Task<bool> CanUserChangePassword(string userId)
        {
            var user = await GetUserFromId(userId);

            return user != null && await CanUserResetPassword(user);
        }

        public async Task<bool> CanUserChangePasswordForOthers(string byUserId, string forUserId)
        {
            var byUser = await GetUserFromId(byUserId);
            var forUser = await GetUserFromId(forUserId);

            // Both ids must resolve to users before the license is asked whether the first may
            // manage the second.
            return byUser != null
                   && forUser != null
                   && CanUserChangePasswordForOthers(byUser, forUser);
        }

        /// <summary>
        /// Self-service reset needs all of the following: a user with a non-empty email who passes
        /// the eligibility rules, the OEM parameter with an active outgoing mail server, and the
        /// AllowResetPassword parameter. Because of short-circuiting, the later checks are skipped
        /// once an earlier one fails.
        /// </summary>
        public async Task<bool> CanUserResetPassword(string userId)
        {
            var user = await GetUserFromId(userId);

            var canResetPassword = await CanResetPassword(user) && await IsOemEnabled();

            return canResetPassword && IsSelfServiceResetEnabled();
        }

        private async Task<bool> CanResetPassword(User user)
        {
            // Email is checked before the permission lookup, so a user with no address never
            // reaches the license interactor.
            var canResetPassword = user != null && !string.IsNullOrEmpty(user.Email);

            if (canResetPassword)
            {
                canResetPassword = await CanUserResetPassword(user);
            }

            return canResetPassword;
        }

        /// <summary>
        /// Eligibility needs four things: the user resolves to Obverel authentication, is active,
        /// can log in, and has "CanChangePassword" set to true in the calculated permissions. A
        /// missing key counts as false. For example, an active Obverel user who can log in but
        /// whose dictionary lacks the key gets false.
        /// </summary>
        private async Task<bool> CanUserResetPassword(User user)
        {
            if (user == null)
            {
                return false;
            }

            var canChangePassword = _applicationLicenseInteractor
                .GetApplicationUserPermissionsForUserID(user.Id)
                .CalculatedUserPermissions
                .TryGetValue("CanChangePassword", out var permission) && permission;

            return GetUsersAuthenticationType(user) == UserAuthenticationType.Obverel && user.IsActive && user.CanLogin && canChangePassword;
        }

        private bool CanUserChangePasswordForOthers(User byUser, User forUser)
        {
            return _applicationLicense.CanUserManageOtherUser(byUser.Id, forUser.Id);
        }

        private async Task<bool> IsOemEnabled()
        {
            // The mail server settings are fetched even when the parameter is false, because both
            // values are read before being combined.
            var isOemEnabled = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.IsOEMEnabled);
            var outgoingEmailSettings = await _emailSettingsRepository.RetrieveOutgoingMailServer();

            return isOemEnabled && outgoingEmailSettings.IsActive;
        }

        private bool IsSelfServiceResetEnabled()
        {
            // A missing parameter falls back to the interactor's default boolean.
            return _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.AllowResetPassword);
        }

        private async Task<User> GetUserFromId(string userId)
        {
            return await _userRepository.GetById(userId);
        }

        private async Task<User> GetUserFromNbr(int userNbr)
        {
            return await _userRepository.GetByNbr(userNbr);
        }

        private async Task<ViewUserResetToken> GetUserResetTokenOrDefault(Guid tokenValue)
        {
            // Looks up the latest valid token for this value and keeps it only if its Token equals
            // the value passed in; otherwise null is returned.
            var token = await _tokenManager.GetLatestValidResetTokenOrDefaultAsync(tokenValue);

            return token is not null && token.Token == tokenValue ? token : null;
        }

        private async Task<List<PasswordValidationResult>> ValidatePasswordAsync(User user, string newPassword, string retypedPassword, bool isUpdatingOwnPassword)
        {
            // When users set their own password, the full validator is called with their user
            // number. Other cases use the variant that takes only the two password strings. An
            // empty result means the password is acceptable.
            if (isUpdatingOwnPassword)
            {
                var passwordValidationResults = await _passwordComplexityValidator.ValidatePassword(user.UserNumber, newPassword, retypedPassword);

                return passwordValidationResults.ToList();
            }

            var passwordComplexityValidateResult = await _passwordComplexityValidator.ValidatePasswordExceptHistory(newPassword, retypedPassword);

            return passwordComplexityValidateResult.ToList();
        }

        private async Task UpdateResetTokenPassword(string newPassword, User user, ViewUserResetToken token)
        {
            // The password is saved with the user's own id as the initiator. The token is then
            // cleared, login attempts reset and the ForgotPassword email sent. If the save throws,
            // none of the later steps run.
            await _passwordManager.SavePassword(user.UserNumber, newPassword, user.Id);
            await _tokenManager.ClearTokenAsync(token);
            await TryUnlockUser(user);

            await TrySendPasswordChangeNotification(user, PasswordChangeSource.ForgotPassword);
        }

        private async Task TrySendResetTokenForUserAsync(string userId, ResetTokenContext context)
        {
            // Nothing is sent when the OEM parameter is off or the mail server is inactive.
            // Otherwise the user gets exactly one email: a reset token, or a message explaining
            // why a reset was refused.
            if (await IsOemEnabled())
            {
                var user = await GetUserFromId(userId);
                var userAuthenticationType = GetUsersAuthenticationType(user);

                // The eligibility check used here does not require an email address or the
                // AllowResetPassword parameter.
                if (await CanUserResetPassword(user))
                {
                    var resetToken = await _tokenManager.CreatePasswordResetTokenForUser(user.UserNumber, context);

                    // If token creation returns null, no email is sent and no fallback message is
                    // chosen.
                    if (resetToken != null)
                    {
                        await _passwordNotification.SendEmailForResetPasswordTokenAsync(user, resetToken);
                    }
                }
                else if (userAuthenticationType == UserAuthenticationType.Obverel && (!user.IsActive || !user.CanLogin))
                {
                    await _passwordNotification.SendEmailForObverelUserUnableToResetPassword(user);
                }
                else if (userAuthenticationType != UserAuthenticationType.Obverel)
                {
                    await _passwordNotification.SendEmailForAdUserTriedToResetPassword(user);
                }
                else
                {
                    await _passwordNotification.SendEmailForGenericUnableToResetPassword(user);
                }
            }
        }

        private async Task<PasswordSaveResult> SavePasswordForResetToken(Guid resetToken, string newPassword, string retypePassword)
        {
            var userToken = await GetUserResetTokenOrDefault(resetToken);

            return userToken is not null
                ? await SavePasswordForUserResetToken(newPassword, retypePassword, userToken)
                : PasswordSaveResult.Error();
        }

        private async Task<PasswordSaveResult> SavePasswordForUserResetToken(string newPassword, string retypedPassword, ViewUserResetToken token)
        {
            // Eligibility is checked again when the token is redeemed, so a user who was
            // deactivated or lost the permission after the token was issued gets an error, and the
            // token is left in place.
            var user = await GetUserFromNbr(token.UserNbr);

            if (await CanUserResetPassword(user))
            {
                return await ValidateAndSavePasswordForUserAndResetToken(newPassword, retypedPassword, user, token);
            }

            return PasswordSaveResult.Error();
        }

        private async Task<PasswordSaveResult> ValidateAndSavePasswordForUserAndResetToken(string newPassword, string retypedPassword, User user, ViewUserResetToken token)
        {
            // Passing true applies the full own-password validation, including the
            // user-number-based checks, because the token holder is setting their own password.
            var passwordValidationResults = await ValidatePasswordAsync(user, newPassword, retypedPassword, true);

            if (passwordValidationResults.Any())
            {
                return PasswordSaveResult.Error(passwordValidationResults);
            }

            await UpdateResetTokenPassword(newPassword, user, token);

            return PasswordSaveResult.Success();
        }

        private async Task TrySendPasswordChangeNotification(User userToNotify, PasswordChangeSource passwordChangeSource)
        {
            await _passwordNotification.SendEmailForChangedPasswordAsync(userToNotify, passwordChangeSource);
        }

        private async Task SavePasswordForUser(User user, string newPassword, string initiatingUserId)
        {
            await _passwordManager.SavePassword(user.UserNumber, newPassword, initiatingUserId);
        }

        private async Task<IEnumerable<PasswordValidationResult>> ValidateCurrentPassword(User user, ChangePasswordModel changePasswordModel)
        {
            // Ad users are checked against the directory and Obverel users through the password
            // manager. Adfs users get no current-password check at all, and any other stored value
            // falls back to the Obverel check.
            return GetUsersAuthenticationType(user) switch
            {
                UserAuthenticationType.Ad => await ValidateAdPassword(user, changePasswordModel.DomainId, changePasswordModel.CurrentPassword),
                UserAuthenticationType.Obverel => await ValidateObverelPassword(user, changePasswordModel.CurrentPassword),
                UserAuthenticationType.Adfs => [],
                _ => await ValidateObverelPassword(user, changePasswordModel.CurrentPassword)
            };
        }

        private async Task<IEnumerable<PasswordValidationResult>> ValidateObverelPassword(User user, string password)
        {
            if (await _passwordManager.ValidatePassword(user.UserNumber, password))
            {
                return [];
            }

            return new List<PasswordValidationResult> { PasswordValidationResult.CurrentPasswordInvalid };
        }

        private async Task<IEnumerable<PasswordValidationResult>> ValidateAdPassword(User user, int? domainId, string password)
        {
            List<PasswordValidationResult> validationResults = new();

            // A null or zero domain adds DomainRequired without calling the directory.
            if (domainId.GetValueOrDefault() == 0)
            {
                validationResults.Add(PasswordValidationResult.DomainRequired);
            }
            else
            {
                var userPasswordStatus = await _activeDirectoryInteractor.VerifyUserPasswordAsync((int)domainId, user.Id, password);

                // Any directory status other than Valid is reported as CurrentPasswordInvalid, so
                // callers cannot tell the failure reasons apart.
                if (userPasswordStatus != UserPasswordStatus.Valid)
                {
                    validationResults.Add(PasswordValidationResult.CurrentPasswordInvalid);
                }
            }

            return validationResults;
        }
        private UserAuthenticationType GetUsersAuthenticationType(User user)
        {
            // While IsUsingAuthenticationTypes is off, every user is treated as Obverel whatever
            // value they store; when it is on, the stored integer is cast to the enum unchecked.
            var isUsingAuthenticationTypes = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter.IsUsingAuthenticationTypes);
            return isUsingAuthenticationTypes ? (UserAuthenticationType)user.AuthenticationType : UserAuthenticationType.Obverel;
        }

        private async Task<PasswordSaveResult> ChangeOtherUsersPasswordAsync(ChangePasswordModel passwordModel)
        {
            var forUser = await GetUserFromId(passwordModel.ForUserId);
            var byUser = await GetUserFromId(passwordModel.ByUserId);

            // A missing user on either side, or a license refusal, gives a bare error before any
            // password is validated.
            return byUser is not null && forUser is not null && CanUserChangePasswordForOthers(byUser, forUser)
                ? await ChangeUserPasswordAsync(byUser, forUser, passwordModel)
                : PasswordSaveResult.Error();
        }

        private async Task<PasswordSaveResult> ChangeUserPasswordAsync(User byUser, User forUser, ChangePasswordModel passwordModel)
        {
            // The current password is checked for the acting user, while the new password is
            // validated for the target. Both error lists are merged so all problems come back
            // together. For example, a wrong current password plus a new password failing one
            // complexity rule returns at least two entries, and nothing is saved.
            var currentPasswordErrors = await ValidateCurrentPassword(byUser, passwordModel);
            var newPasswordErrors = await ValidatePasswordAsync(forUser, passwordModel.NewPassword, passwordModel.RepeatedPassword,
                passwordModel.IsUserChangingOwnPassword);

            var errors = currentPasswordErrors.Concat(newPasswordErrors).ToList();

            if (errors.Any())
            {
                return PasswordSaveResult.Error(errors);
            }

            await PerformPasswordUpdate(byUser, forUser, passwordModel);

            return PasswordSaveResult.Success();
        }

        private async Task PerformPasswordUpdate(User byUser, User forUser, ChangePasswordModel passwordModel)
        {
            // The acting user's id is recorded as the initiator. Here the notification goes out
            // before login attempts are reset, the reverse of the reset-token path.
            await SavePasswordForUser(forUser, passwordModel.NewPassword, byUser.Id);
            await SendPasswordChangeNotification(forUser, passwordModel);
            await TryUnlockUser(forUser);
        }

        private async Task TryUnlockUser(User forUser)
        {
            // Unlocking means setting the stored login-attempt count for this user id back to
            // zero.
            await _userRepository.UpdateLoginAttempts(forUser.Id, 0);
        }

        private async Task SendPasswordChangeNotification(User user, ChangePasswordModel passwordModel)
        {
            // The email source is User when the own-password flag is set and Admin otherwise.
            if (passwordModel.IsUserChangingOwnPassword)
            {
                await TrySendPasswordChangeNotification(user, PasswordChangeSource.User);
            }
            else
            {
                await TrySendPasswordChangeNotification(user, PasswordChangeSource.Admin);
            }
        }

        private async Task<PasswordSaveResult> ChangeCurrentUsersPasswordAsync(ChangePasswordModel passwordModel)
        {
            // The same user is passed as both actor and target, so the current password is checked
            // against their own credentials. The own-password flag decides whether the full
            // validation applies.
            var user = await GetUserFromId(passwordModel.ForUserId);

            if (user != null && await CanUserResetPassword(user))
            {
                return await ChangeUserPasswordAsync(user, user, passwordModel);
            }

            return PasswordSaveResult.Error();
        }
    }
}
