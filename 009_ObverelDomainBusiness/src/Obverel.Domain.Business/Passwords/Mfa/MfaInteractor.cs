/*
 * Answers the MFA questions at login and for a user's settings screen. Each public method loads
 * the user and the stored MFA settings from the user repository. It combines them with the
 * application feature state, mainly RequireMfa and IsOutgoingEmailEnabled. A remembered browser
 * fingerprint of IP address and user agent, with a 30-day expiry, lets IsMfaNeeded skip the
 * challenge for that browser. Every public method catches any exception, logs it and returns a
 * response carrying Error info instead of throwing.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Passwords.Mfa.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Mfa;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Passwords.Mfa
{
    public class MfaInteractor : IMfaInteractor
    {
        private readonly ILogger<MfaInteractor> _logger;
        /// <summary>
        /// Consulted only when the caller looks at another user's MFA settings; viewing your own
        /// never reaches it.
        /// </summary>
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Gives the feature state; it is fetched again on every call, so a change to RequireMfa or
        /// outgoing email takes effect on the next request.
        /// </summary>
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;

        public MfaInteractor(
            ILogger<MfaInteractor> logger,
            IEntityClaimsAuthorizer entityClaimsAuthorizer,
            IUserRepository userRepository,
            IApplicationParameterInteractor applicationParameterInteractor)
        {
            _logger = logger;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
            _userRepository = userRepository;
            _applicationParameterInteractor = applicationParameterInteractor;
        }

        /// <summary>
        /// The || short-circuits, so the authorizer is only called when the initiating user differs
        /// from the target; it checks the UserViewMfa claim against the user number as a string.
        /// </summary>
        private async Task<bool> CanViewUserMfa(string userId, int userNbr, IUserIds initiatingUser) =>
            userId == initiatingUser.Id ||
            await _entityClaimsAuthorizer.Authorize(EntityType.User, EntityClaim.UserViewMfa, userNbr.ToString(), initiatingUser);

        /// <summary>
        /// Looks the user up by id and delegates to the private overload.
        /// </summary>
        public async Task<ServiceLayerResponse<MfaLoginInfo>> GetMfaLoginInfo(string userId)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                var mfaSettings = await _userRepository.GetUserMfaSettings(userId);

                return await GetMfaLoginInfo(user, mfaSettings);
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred retrieving MFA Login Information for user {userId}", ex, userId);
                return new ServiceLayerResponse<MfaLoginInfo>().AddInfo<Error>("A problem occurred retrieving MFA Login Information for user");
            }
        }

        /// <summary>
        /// Same as the id overload but looks the user and settings up by user number.
        /// </summary>
        public async Task<ServiceLayerResponse<MfaLoginInfo>> GetMfaLoginInfo(int userNbr)
        {
            try
            {
                var user = await _userRepository.GetByNbr(userNbr);
                var mfaSettings = await _userRepository.GetUserMfaSettings(userNbr);

                return await GetMfaLoginInfo(user, mfaSettings);
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred retrieving MFA Login Information for user {userNbr}", ex, userNbr);
                return new ServiceLayerResponse<MfaLoginInfo>().AddInfo<Error>("A problem occurred retrieving MFA Login Information for user");
            }
        }

        private async Task<ServiceLayerResponse<MfaLoginInfo>> GetMfaLoginInfo(User user, MfaSettings mfaSettings)
        {
            var systemSettings = await _applicationParameterInteractor.GetApplicationFeatureState();
            var isMfaAllowed = mfaSettings.MfaStatus != MfaStatus.Disabled;

            var willTemporarilyEnableMfa = mfaSettings.MfaStatus == MfaStatus.Disabled &&
                systemSettings.RequireMfa &&
                systemSettings.IsOutgoingEmailEnabled &&
                !string.IsNullOrWhiteSpace(user.Email);

            var mfaLoginInfo = new MfaLoginInfo
            {
                IsMfaAllowed = isMfaAllowed || willTemporarilyEnableMfa,
                Status = willTemporarilyEnableMfa ? MfaStatus.Email : mfaSettings.MfaStatus
            };

            return new ServiceLayerResponse<MfaLoginInfo>()
                .SetData(mfaLoginInfo);
        }

        /// <summary>
        /// Builds the settings summary. It needs the full user because CanUserEmailMfa reads the
        /// email. It returns Unauthorized info rather than data when the caller is neither the user
        /// nor holds the view claim.
        /// </summary>
        public async Task<ServiceLayerResponse<UserMfaSummary>> GetMfaSettings(string userId, IUserIds initiatingUser)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                // The user number is used both for the claim check and for loading the settings.
                var userNbr = user.UserNumber;

                if (await CanViewUserMfa(userId, userNbr, initiatingUser))
                {
                    var systemSettings = await _applicationParameterInteractor.GetApplicationFeatureState();
                    var mfaSettings = await _userRepository.GetUserMfaSettings(userNbr);

                    return new ServiceLayerResponse<UserMfaSummary>(new UserMfaSummary
                    {
                        BackupCodesRemaining = mfaSettings.BackupCodesRemaining,
                        CanUserEmailMfa = CanUserEmailMfa(user, systemSettings),
                        MfaStatus = mfaSettings.MfaStatus,
                        UserNbr = userNbr,
                        IsMfaRequired = systemSettings.RequireMfa
                    });
                }
                else
                {
                    return new ServiceLayerResponse<UserMfaSummary>()
                        .AddInfo<Unauthorized>("User is not authorized to view other user");
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred viewing MFA summary for user {userId} by user {initiatingUser}", ex, userId, initiatingUser);
                return new ServiceLayerResponse<UserMfaSummary>().AddInfo<Error>("A problem occurred viewing MFA summary for user");
            }
        }

        /// <summary>
        /// Returns true when a challenge is needed, false when not, or Error info when MFA must
        /// happen but cannot. The invalid-state check runs first so a user who cannot receive email
        /// is never told MFA is needed.
        /// </summary>
        public async Task<ServiceLayerResponse<bool>> IsMfaNeeded(string userId, BrowserFingerprint userFingerprint)
        {
            try
            {
                var user = await _userRepository.GetById(userId);
                var userNbr = user.UserNumber;
                var systemSettings = await _applicationParameterInteractor.GetApplicationFeatureState();
                var mfaSettings = await _userRepository.GetUserMfaSettings(userNbr);
                var canUserEmailMfa = CanUserEmailMfa(user, systemSettings);

                if (IsMfaInInvalidState(mfaSettings, systemSettings, canUserEmailMfa))
                {
                    return new ServiceLayerResponse<bool>()
                        .AddInfo<Error>("MFA is required but not setup for user");
                }
                else if (IsMfaRequired(mfaSettings, systemSettings) && !IsStickyMfa(mfaSettings, userFingerprint))
                {
                    // Reached when MFA is enabled or required and this browser has no matching,
                    // unexpired remembered fingerprint.
                    return new ServiceLayerResponse<bool>(true);
                }
                else
                {
                    return new ServiceLayerResponse<bool>(false);
                }
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred retrieving sticky MFA for user {userId}, ip {ipAddress}", ex, userId, userFingerprint.IpAddress);
                return new ServiceLayerResponse<bool>()
                    .AddInfo<Error>("A problem occurred retrieving user settings");
            }
        }

        public async Task<ServiceLayerResponse> UpdateStickyMfa(string userId, BrowserFingerprint userFingerprint, bool shouldRemember, string? initiatingUserId)
        {
            try
            {
                var userNbr = await _userRepository.GetUserNumber(userId);

                if (shouldRemember)
                {
                    // Remembers this browser for 30 days from now in UTC; a later call overwrites
                    // the stored fingerprint and expiry.
                    await _userRepository.SetStickyMfa(userNbr, StickyMfaFingerprint(userFingerprint), DateTime.UtcNow.AddDays(30), initiatingUserId);
                }
                else
                {
                    // Stores a null fingerprint, which IsStickyMfa treats as no match, so the next
                    // login is challenged again.
                    await _userRepository.SetStickyMfa(userNbr, null, null, initiatingUserId);
                }

                return new ServiceLayerResponse();
            }
            catch (Exception ex)
            {
                LogAdapter.ErrorFormat(_logger, "A problem occurred saving sticky MFA for user {userId}, ip {ipAddress}", ex, userId, userFingerprint.IpAddress);
                return new ServiceLayerResponse<UserMfaSummary>().AddInfo<Error>("A problem occurred saving settings user");
            }
        }

        /// <summary>
        /// Email MFA is possible only when the user has a non-blank email and the system can send
        /// email.
        /// </summary>
        private static bool CanUserEmailMfa(User user, ApplicationFeatureState systemSettings)
            => !string.IsNullOrWhiteSpace(user.Email) && systemSettings.IsOutgoingEmailEnabled;

        private static string StickyMfaFingerprint(BrowserFingerprint userFingerprint)
            => $"{userFingerprint.IpAddress}:{userFingerprint.UserAgent}";

        /// <summary>
        /// Matches ignoring case, and the expiry must be strictly later than now in UTC.
        /// </summary>
        private static bool IsStickyMfa(MfaSettings mfaSettings, BrowserFingerprint userFingerprint)
            => mfaSettings.StickyMfaFingerprint != null &&
               mfaSettings.StickyMfaFingerprint.Equals(StickyMfaFingerprint(userFingerprint), StringComparison.InvariantCultureIgnoreCase) &&
               mfaSettings.StickyMfaExpiration > DateTime.UtcNow;

        /// <summary>
        /// MFA is required if the user chose any method or the system demands it for everyone.
        /// </summary>
        private static bool IsMfaRequired(MfaSettings mfaSettings, ApplicationFeatureState systemSettings)
            => mfaSettings.MfaStatus != MfaStatus.Disabled || systemSettings.RequireMfa;

        /// <summary>
        /// Invalid only when email is unavailable and email would be the needed method. That is
        /// either required MFA with nothing set up, or a status of Email. Example: status
        /// Authenticator with email off is valid, while status Email with email off is invalid.
        /// </summary>
        private static bool IsMfaInInvalidState(MfaSettings mfaSettings, ApplicationFeatureState systemSettings, bool canUserEmailMfa)
            => !canUserEmailMfa && ((systemSettings.RequireMfa && mfaSettings.MfaStatus == MfaStatus.Disabled) || mfaSettings.MfaStatus == MfaStatus.Email);
    }
}
