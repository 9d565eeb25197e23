/*
 * Handles offline licensing in two steps. GetOfflineLicenseRequest builds a site authorization
 * request from stored application parameters and the embedded product version. ApplyOfflineLicense
 * takes a signed JWT, checks it against this site and stores it. Both methods first require the
 * Administration_Maintain_AccessDetails claim. Both turn any exception into a logged, generic
 * Error response instead of letting it reach the caller.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using JWT;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Licensing
{
    public class OfflineLicenseInteractor
        : IOfflineLicenseInteractor
    {
        /// <summary>
        /// Source of the site ID, license key and site token that are read into the offline
        /// request.
        /// </summary>
        private readonly IApplicationParameterInteractor _parameters;

        private readonly IClaimsAuthorizer _claimsAuthorizer;

        private readonly ILicenseKeyUpdateInteractor _keyUpdateInteractor;

        private readonly ILicenseComplianceDetailsInteractor _licenseComplianceDetailsInteractor;

        private readonly ILicensingServiceJwtInteractor _licensingServiceJwtInteractor;

        private readonly IDateTimeProvider _dateTimeProvider;

        /// <summary>
        /// Supplies the product version that fills both version fields of the request.
        /// </summary>
        private readonly IEmbeddedResources _versionRepository;

        private readonly ILogger<OfflineLicenseInteractor> _logger;

        public OfflineLicenseInteractor(
            ILogger<OfflineLicenseInteractor> logger,
            IApplicationParameterInteractor parameters,
            IClaimsAuthorizer claimsAuthorizer,
            ILicensingServiceJwtInteractor licensingServiceJwtInteractor,
            ILicenseKeyUpdateInteractor keyUpdateInteractor,
            ILicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor,
            IDateTimeProvider dateTimeProvider,
            IEmbeddedResources versionRepository)
        {
            _logger = logger;
            _parameters = parameters;
            _claimsAuthorizer = claimsAuthorizer;
            _licensingServiceJwtInteractor = licensingServiceJwtInteractor;
            _keyUpdateInteractor = keyUpdateInteractor;
            _licenseComplianceDetailsInteractor = licenseComplianceDetailsInteractor;
            _dateTimeProvider = dateTimeProvider;
            _versionRepository = versionRepository;
        }

        /// <inheritdoc/>
        public async Task<ServiceLayerResponse<LicenseComplianceDetails>> ApplyOfflineLicense(IUserIds initiatingUser, string signedJwt, CancellationToken cancellationToken)
        {
            // The authorization check and JWT decoding also run inside the try, so any failure
            // becomes the generic Error response below.
            try
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.Administration_Maintain_AccessDetails, initiatingUser);
                if (!isAuthorized)
                {
                    return new ServiceLayerResponse<LicenseComplianceDetails>()
                        .AddInfo<Unauthorized>("User is not authorized to update license");
                }

                // Decoding comes after authorization, so unauthorized callers never reach token
                // parsing; if decoding throws, the catch block returns the generic error.
                var decodedJwt = _licensingServiceJwtInteractor.GetDecodedAuthorizeResponse(signedJwt);

                // The site check runs before UpdateLicenseKey, so a license issued for another
                // site is rejected without being stored.
                var doesSiteIdMatch = await _keyUpdateInteractor.DoesSiteIdMatchLicenseDetails(decodedJwt);
                if (!doesSiteIdMatch)
                {
                    return new ServiceLayerResponse<LicenseComplianceDetails>()
                        .AddInfo<Error>("The license does not match the Site ID");
                }

                // Both the raw signed token and its decoded form are handed over, together with
                // the initiating user's ID.
                _keyUpdateInteractor.UpdateLicenseKey(signedJwt, decodedJwt, initiatingUser.Id);

                // Compliance details are read only after the key update, so they reflect the
                // license just applied; that response is returned as it is.
                return await _licenseComplianceDetailsInteractor.GetComplianceDetails();
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat($"A problem occurred while trying to update the license", ex);
                return new ServiceLayerResponse<LicenseComplianceDetails>()
                    .AddInfo<Error>("A problem occurred while trying to update the license");
            }
        }

        /// <inheritdoc/>
        public async Task<ServiceLayerResponse<LicenseServerAuthorizeSiteRequest>> GetOfflineLicenseRequest(IUserIds initiatingUser, CancellationToken cancellationToken)
        {
            try
            {
                var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.Administration_Maintain_AccessDetails, initiatingUser);

                if (!isAuthorized)
                {
                    return new ServiceLayerResponse<LicenseServerAuthorizeSiteRequest>()
                        .AddInfo<Unauthorized>("User is not authorized to generate license request");
                }

                // Read once and used for both OldVersion and NewVersion, so the two fields always
                // match in a request built here.
                var productVersion = _versionRepository.GetObverelVersion().ToString();

                // SiteId and LicenseKey default to null when their parameters are absent.
                // Guid.Parse throws on a null or malformed site token, which lands in the catch
                // block. RequestId is a fresh GUID on every call, so two requests built back to
                // back differ in RequestId and RequestedAt.
                return new ServiceLayerResponse<LicenseServerAuthorizeSiteRequest>()
                    .SetData<LicenseServerAuthorizeSiteRequest, ServiceLayerResponse<LicenseServerAuthorizeSiteRequest>>(new LicenseServerAuthorizeSiteRequest()
                    {
                        Site = new LicenseServerAuthorizeSite()
                        {
                            SiteId = _parameters.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.SiteID, null),
                            OldVersion = productVersion,
                            LicenseKey = _parameters.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.LicenseKey, null),
                            Token = Guid.Parse(_parameters.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.SiteToken, null))
                        },
                        NewVersion = productVersion,
                        RequestId = Guid.NewGuid(),
                        RequestedAt = _dateTimeProvider.GetNow()
                    });
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat($"A problem occurred while trying to generate the license request", ex);
                return new ServiceLayerResponse<LicenseServerAuthorizeSiteRequest>()
                        .AddInfo<Error>("A problem occurred while trying to generate the license request");
            }
        }
    }
}
