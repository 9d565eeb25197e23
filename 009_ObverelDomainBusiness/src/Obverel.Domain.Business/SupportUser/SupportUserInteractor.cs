/*
 * Manages one support-user account and its time-limited access token. Every public method except
 * InactiveIfExpired first checks the caller against a claim, then works through the support-user
 * repository. Results are wrapped in ServiceLayerResponse tagged Success, Failure, NotFound,
 * Unauthorized or Error. Creating and extending both generate a new GUID, build a license-server
 * request through CreateLicenseServerRequest, and write the token and expiry to the repository
 * only after the license server accepts the notification. Exceptions are logged and turned into
 * Error responses, not rethrown.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Business.SupportUser.Interfaces;
using Obverel.Domain.DataAccess.Repository.SupportUser.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.SupportUser;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SupportUser
{
    using static Domain.Common.Globals.Globals;

    public class SupportUserInteractor : ISupportUserInteractor
    {
        private readonly ILogger<SupportUserInteractor> _logger;
        private readonly ISupportUserRepository _supportUserRepository;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly ILicenseServer _licenseServer;
        private readonly IClaimsAuthorizer _claimsAuthorizer;

        /// <summary>
        /// RevokeToken compares the revoking user's id with this value. When the support account
        /// revokes its own token, the response tells the caller to log that user out.
        /// </summary>
        private const string _supportUserId = "Obverel~Support";

        public SupportUserInteractor(ILogger<SupportUserInteractor> logger, ISupportUserRepository supportUserRepository, IApplicationParameterInteractor applicationParameterInteractor, ILicenseServer licenseServer, IClaimsAuthorizer claimsAuthorizer)
        {
            _logger = logger;
            _supportUserRepository = supportUserRepository;
            _applicationParameterInteractor = applicationParameterInteractor;
            _licenseServer = licenseServer;
            _claimsAuthorizer = claimsAuthorizer;
        }

        /// <summary>
        /// The steps run in order: claim check, make sure the support user exists and is enabled,
        /// refuse if a token is already active, notify the license server, then store the token and
        /// read it back. The outcome is Unauthorized, Failure for a duplicate request or a
        /// license-server failure, Error for an exception, or Success with the stored token data.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewActiveSupportRequest>> CreateSupportRequest(Models.Authentication.PasswordlessLoginBase passwordlessLoginData, CancellationToken cancellationToken)
        {
            var response = new ServiceLayerResponse<ViewActiveSupportRequest>();

            if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanRequestSupport, passwordlessLoginData.UserId))
            {
                LogAdapter.Error(_logger, "User is not authorized to request support");

                return response.AddInfo<Unauthorized>(
                    $"User is not authorized to request support");
            }

            try
            {
                // The account is created or re-enabled before the active-token check runs. It is
                // therefore enabled even when the request is then refused as a duplicate.
                if (!await _supportUserRepository.DoesSupportUserExist())
                {
                    await _supportUserRepository.CreateSupportUser();
                }
                else
                {
                    await _supportUserRepository.EnableSupportUser();
                }

                // Only one token may be active at a time. A second request is rejected with
                // Failure, and the existing token is not replaced.
                if (await _supportUserRepository.DoesActiveTokenExist())
                {
                    LogAdapter.Error(_logger, "A support request is already active");

                    return response.AddInfo<Failure>($"A support request is already active");
                }

                // The same GUID goes to the license server and to the repository, so both sides
                // record one token value.
                var token = Guid.NewGuid();

                // Duration is read as minutes. A request made at 09:00 UTC with Duration 30 gets
                // an expiry of 09:30 UTC, and that expiry is also stored with the token.
                var licenseServerRequest = CreateLicenseServerRequest(DateTime.UtcNow, passwordlessLoginData.Duration, token);

                var notificationLicenseServerResponse = await _licenseServer.NotifySupportWasRequested(licenseServerRequest, cancellationToken);

                // On a license-server failure nothing is stored, although the support user has
                // already been created or enabled above.
                if (notificationLicenseServerResponse.IsFailure)
                {
                    LogAdapter.Error(_logger, "Failed to contact the license server");

                    return response.AddInfo<Failure>($"Failed to contact the license server");
                }

                // This inner try gives storage failures their own error message, separate from the
                // outer license-server message.
                try
                {
                    // Only UserId and Duration are carried into the object passed to the
                    // repository.
                    var passwordlessLoginData2 = new Models.Authentication.PasswordlessLoginBase
                    {
                        UserId = passwordlessLoginData.UserId,
                        Duration = passwordlessLoginData.Duration
                    };

                    await _supportUserRepository.CreateToken(passwordlessLoginData2, token, licenseServerRequest.ExpirationDateUtc);

                    // The result is read back from the repository, so the response shows what was
                    // actually stored.
                    var createdTokenInformation = await _supportUserRepository.GetActiveTokenInformation();

                    return response.SetData(createdTokenInformation).AddInfo<Success>("Support request successful");
                }
                catch(Exception ex)
                { 
                    LogAdapter.Error(_logger, "A problem occurred while creating the support request", ex);

                    response.AddInfo<Error>("A problem occurred while creating the support request");
                }
            }
            catch (Exception e)
            {
                // The outer catch covers the support-user checks, token generation and the
                // license-server call. Any exception there is reported with the license-server
                // message.
                LogAdapter.Error(_logger, "A problem occurred while contacting the License Server", e);

                response.AddInfo<Error>($"A problem occurred while contacting the License Server");
            }

            // This line is reached only after one of the catches, so the response carries Error
            // and no data.
            return response;
        }

        public async Task<PagedServiceLayerResponse<ViewSupportRequest>> SearchRequests(AdvancedSupportRequestRootFilter filter, string initiatingUserId)
        {
            var response = new PagedServiceLayerResponse<ViewSupportRequest>();

            if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanViewSupportRequests, initiatingUserId))
            {
                LogAdapter.Error(_logger, "User is not authorized to view support requests");

                return response.AddInfo<Unauthorized>(
                    $"User is not authorized to view support requests");
            }

            try
            {
                // The PageListSize application parameter is passed as the fallback paging value
                // before the search runs.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

                var modelsAndPagingInformation = await _supportUserRepository.SearchRequests(filter);

                // Items hold the current page. TotalItems and the filter's paging values together
                // produce the paging information.
                return response.SetData(modelsAndPagingInformation.Items)
                    .AddPagingInformation(modelsAndPagingInformation.TotalItems, filter)
                    .AddInfo<Success>("Support requests retrieved successfully");
            }
            catch (Exception e)
            {
                LogAdapter.Error(_logger, "A problem occurred while retrieving support requests", e);

                response.AddInfo<Error>($"A problem occurred while retrieving support requests");
            }

            return response;
        }

        /// <summary>
        /// When no token is active, the result is Success with no data rather than NotFound.
        /// Callers must check whether data is present.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewActiveSupportRequest>> GetActiveTokenInformation(string initiatingUserId)
        {
            var response = new ServiceLayerResponse<ViewActiveSupportRequest>();

            if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanViewSupportRequests, initiatingUserId))
            {
                LogAdapter.Error(_logger, "User is not authorized to view active support request information");

                return response.AddInfo<Unauthorized>(
                    $"User is not authorized to view active support request information");
            }

            try
            {
                if (!await _supportUserRepository.DoesActiveTokenExist())
                {
                    return response.AddInfo<Success>($"No active request information found");
                }

                var supportUser = await _supportUserRepository.GetActiveTokenInformation();

                return response.SetData(supportUser).AddInfo<Success>("Active support request retrieved successfully");
            }
            catch (Exception e)
            {
                LogAdapter.Error(_logger, "A problem occurred while retrieving active support request information", e);

                response.AddInfo<Error>($"A problem occurred while retrieving active support request information");
            }

            return response;
        }

        /// <summary>
        /// Returns false when the caller lacks the claim, when the repository throws, or when no
        /// token is active. Callers cannot tell these cases apart.
        /// </summary>
        public async Task<bool> DoesActiveTokenExist(string initiatingUserId)
        {
            if (await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanViewSupportRequests, initiatingUserId))
            {
                try
                {
                    return await _supportUserRepository.DoesActiveTokenExist();
                }
                catch (Exception e)
                {
                    LogAdapter.Error(_logger, "A problem occurred while checking for active token existence", e);
                }
            }

            return false;
        }

        /// <summary>
        /// No claim check is made here. The support user is disabled only when it exists and has no
        /// active token. Nothing happens if the account is missing or a token is still active.
        /// Exceptions are logged and swallowed.
        /// </summary>
        public async Task InactiveIfExpired()
        {
            try
            {
                var supportUserExists = await _supportUserRepository.DoesSupportUserExist();

                if (supportUserExists && !await _supportUserRepository.DoesActiveTokenExist())
                {
                    await _supportUserRepository.DisableSupportUser();
                }
            }
            catch (Exception e)
            {
                LogAdapter.Error(_logger, "A problem occurred while checking for active token existence", e);
            }
        }

        /// <summary>
        /// The same userId is used for the claim check, passed to the repository's RevokeToken, and
        /// compared with the support account id.
        /// </summary>
        public async Task<ServiceLayerResponse<RevokeResponse>> RevokeToken(string userId)
        {
            var response = new ServiceLayerResponse<RevokeResponse>();

            if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanRevokeRequestSupport, userId))
            {
                LogAdapter.Error(_logger, "User is not authorized to revoke support requests");

                return response.AddInfo<Unauthorized>(
                    $"User is not authorized to revoke support requests");
            }

            try
            {
                if (await _supportUserRepository.DoesActiveTokenExist())
                {
                    await _supportUserRepository.RevokeToken(userId);

                    // This is true only when the support account itself is revoking. Any other
                    // user revoking leaves ShouldLogUserOut false.
                    var logUserOut = userId == _supportUserId;

                    return response.SetData(new RevokeResponse { ShouldLogUserOut = logUserOut }).AddInfo<Success>("Support request revoked successfully");
                }

                // NotFound is returned when no token is active, so nothing is revoked in that
                // case.
                return response.AddInfo<NotFound>($"No active support request found");
            }
            catch (Exception e)
            {
                LogAdapter.Error(_logger, "A problem occurred while revoking the support request", e);

                response.AddInfo<Error>($"A problem occurred while revoking the support request");
            }

            return response;
        }

        /// <summary>
        /// An active token must already exist, otherwise the result is NotFound. The license server
        /// is told through the same NotifySupportWasRequested call used when a request is created.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewActiveSupportRequest>> ExtendToken(Models.Authentication.PasswordlessLoginBase passwordlessLoginData, CancellationToken cancellationToken)
        {
            var response = new ServiceLayerResponse<ViewActiveSupportRequest>();

            if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanExtendSupportRequests, passwordlessLoginData.UserId))
            {
                LogAdapter.Error(_logger, $"User is not authorized to extend support requests");

                return response.AddInfo<Unauthorized>(
                    $"User is not authorized to extend support requests");
            }

            try
            {
                if (!await _supportUserRepository.DoesActiveTokenExist())
                {
                    LogAdapter.Error(_logger, "No active support request found");

                    return response.AddInfo<NotFound>($"No active support request found");
                }

                // A new GUID is generated. It is passed with the new expiry to the repository's
                // ExtendToken, in place of reusing the current token value.
                var token = Guid.NewGuid();

                // The expiry is counted from the current UTC time, not added to the previous
                // expiry. Extending at 10:20 UTC with Duration 60 gives 11:20 UTC, whatever the
                // old expiry was.
                var licenseServerRequest = CreateLicenseServerRequest(DateTime.UtcNow, passwordlessLoginData.Duration, token);

                var notificationLicenseServerResponse = await _licenseServer.NotifySupportWasRequested(licenseServerRequest, cancellationToken);

                if (notificationLicenseServerResponse.IsFailure)
                {
                    LogAdapter.Error(_logger, "Failed to contact the license server");

                    return response.AddInfo<Failure>($"Failed to contact the license server");
                }

                try
                {
                    var passwordlessLoginData2 = new Models.Authentication.PasswordlessLoginBase
                    {
                        UserId = passwordlessLoginData.UserId,
                        Duration = passwordlessLoginData.Duration
                    };

                    await _supportUserRepository.ExtendToken(passwordlessLoginData2, token, licenseServerRequest.ExpirationDateUtc);

                    var createdTokenInformation = await _supportUserRepository.GetActiveTokenInformation();

                    return response.SetData(createdTokenInformation).AddInfo<Success>("Support request extended successfully");
                }
                catch (Exception ex)
                {
                    LogAdapter.Error(_logger, "A problem occurred while extending the support request", ex);

                    response.AddInfo<Error>("A problem occurred while extending the support request");
                }
            }
            catch (Exception e)
            {
                LogAdapter.Error(_logger, "A problem occurred while contacting the License Server", e);

                response.AddInfo<Error>($"A problem occurred while contacting the License Server");
            }

            return response;
        }

        /// <summary>
        /// Both application parameters are read on every call, so changes to them apply to the next
        /// request.
        /// </summary>
        private LicenseServerSupportUserRequest CreateLicenseServerRequest(DateTime initialDate, int minutesTokenIsEnabled, Guid token)
        {
            var siteId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.ProductProfileRegistrationCompany);

            var applicationUrl = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.ApplicationUrl);

            // For example, initialDate 14:00 UTC and 45 minutes give an expiry of 14:45 UTC.
            var expirationUtc = initialDate.AddMinutes(minutesTokenIsEnabled);

            return new LicenseServerSupportUserRequest
            {
                SiteId = siteId,
                Token = token.ToString(),
                ApplicationUrl = applicationUrl,
                ExpirationDateUtc = expirationUtc
            };
        }
    }
}
