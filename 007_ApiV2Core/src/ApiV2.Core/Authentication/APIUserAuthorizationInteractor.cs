/*
 * Decides whether a user may use the API. It first checks two application-wide switches and then
 * checks the user's licensed permission and active status. It is called both when a token is
 * issued and by the authentication handlers on every request, so disabling the API or deactivating
 * a user takes effect even while an earlier token is still unexpired. Every error is turned into a
 * response rather than thrown.
 */
using Obverel.ApiV2.Core.Authentication.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Licensing.Common.Infrastructure;
using Obverel.Domain.Models;
using Microsoft.Extensions.Logging;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.ApiV2.Core.Authentication
{
    /// <inheritdoc cref="IAPIUserAuthorizationInteractor"/>
    public class APIUserAuthorizationInteractor : IAPIUserAuthorizationInteractor
    {
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IUserRepository _userRepository;
        private readonly ILogger<APIUserAuthorizationInteractor> _logger;

        /// <summary>
        /// Both parameters must be true. Together with the licence permission, they form every
        /// condition this class checks.
        /// </summary>
        private const ApplicationParameter _apiParameter = ApplicationParameter.bAPIEnabled;
        private const ApplicationParameter _apiInstalledParameter = ApplicationParameter.bAPIInstalled;
        private const LicensingPermissions.UserPermissions _apiPermission = LicensingPermissions.UserPermissions.UsePublicAPI;

        public APIUserAuthorizationInteractor(IApplicationLicenseInteractor applicationLicenseInteractor,
            IApplicationParameterInteractor applicationParameterInteractor,
            IUserRepository userRepository,
            ILogger<APIUserAuthorizationInteractor> logger)
        {
            _applicationLicenseInteractor = applicationLicenseInteractor;
            _applicationParameterInteractor = applicationParameterInteractor;
            _userRepository = userRepository;
            _logger = logger;
        }

        public ServiceLayerResponse ValidateUserApiAccess(string userId)
        {
            try
            {
                // The application-wide switches are checked before any per-user lookup, so no
                // licence or user query runs while the API is off.
                var apiParameterValue = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(_apiParameter);
                var apiInstalled = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(_apiInstalledParameter);
                if (!apiParameterValue || !apiInstalled)
                {
                    return new ServiceLayerResponse()
                        .AddInfo<Unauthorized>("API v2 is currently disabled");
                }

                // Check user for valid license & permission & active
                if (!_applicationLicenseInteractor.DoesUserHavePermission(userId, _apiPermission) || !IsUserActive(userId))
                {
                    // Because of short-circuiting, the active-user lookup runs only after the
                    // permission check passes. Both failures return the same message.
                    return new ServiceLayerResponse()
                        .AddInfo<Unauthorized>("User is not authorized to use API v2");
                }

                // A response reaches this point only after every check has passed, and it carries
                // no added information.
                return new ServiceLayerResponse();
            }
            catch (Exception e)
            {
                // Exceptions from parameter reads, licence checks or the user repository end here
                // as a Failure response, so callers never see them thrown.
                _logger.LogError(e, "An Error occurred while trying to check for api parameter or user permission");
                return new ServiceLayerResponse()
                    .AddInfo<Failure>("An Error occurred while trying to check for API v2 status.");
            }
        }

        private bool IsUserActive(string userId)
        {
            // Waits synchronously on the repository's asynchronous lookup so the validation can
            // keep a synchronous signature. GetResult rethrows the original exception, which
            // ValidateUserApiAccess then catches.
            return _userRepository.DoesExistInActiveState(userId).GetAwaiter().GetResult();
        }
    }
}
