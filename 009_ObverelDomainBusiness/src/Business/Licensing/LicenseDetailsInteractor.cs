/*
 * Builds the license summary shown to a user. The caller is first checked for the
 * View_License_Details claim, and without it the response carries only an Unauthorized info entry.
 * With it, one LicenseDetailsResponse is assembled from three sources: the current product version
 * name, the counts and module flags exposed by IApplicationLicense, and two application
 * parameters. That object is set as the response data.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Licensing;

public class LicenseDetailsInteractor : ILicenseDetailsInteractor
{
    private readonly ILogger<LicenseDetailsInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IVersionRepository _versionRepository;
    private readonly IApplicationLicense _applicationLicense;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public LicenseDetailsInteractor(
        ILogger<LicenseDetailsInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer,
        IVersionRepository versionRepository,
        IApplicationLicense applicationLicense,
        IApplicationParameterInteractor applicationParameterInteractor
    )
    {
        _claimsAuthorizer = claimsAuthorizer;
        _versionRepository = versionRepository;
        _applicationLicense = applicationLicense;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    /// <summary>
    /// Data is set only on the authorized path, so callers must check the info entries before
    /// relying on Data.
    /// </summary>
    public async Task<ServiceLayerResponse<LicenseDetailsResponse>> GetLicenseDetails(IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<LicenseDetailsResponse>();

        var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.View_License_Details, initiatingUser);

        if (!isAuthorized)
        {
            response.AddInfo<Unauthorized>("User is not authorized to view license details");
            return response;
        }

        // The productivity flag drives three fields. With 8 defined agents, a parameter of 10 and
        // the flag on, AgentCount reads "8 of 10 User Licenses in Use", LicenseModel is Team and
        // IsTeamLicense is true. With the flag off, the text says Agent and the model is
        // Standard/Support. ExpirationDate shows (EXPIRED) whenever IsLicenseExpired is true,
        // otherwise the long date, or None when no expiration date is set. CanSubmitAgentRequest
        // is given false as its fallback when AllowAgentRequests has no value.
        response.SetData(
            new LicenseDetailsResponse
            {
                Version = (await _versionRepository.GetCurrentProductVersion()).VersionName,
                AgentCount =
                    $"{_applicationLicense.CurrentDefinedAgentCount} of {_applicationLicense.AgentsCountParameter} {(_applicationLicense.IsProductivityModelEnabled ? "User" : "Agent")} Licenses in Use",
                LicenseModel = _applicationLicense.IsProductivityModelEnabled ? "Team" : "Standard/Support",
                ExpirationDate = _applicationLicense.IsLicenseExpired()
                    ? "(EXPIRED)"
                    : _applicationLicense.LicenseExpirationDate?.ToLongDateString() ?? "None",
                IsExpired = _applicationLicense.IsLicenseExpired(),
                HasBilling = _applicationLicense.IsBillingModuleEnabled,
                HasSurvey = _applicationLicense.IsSupportSurveyModuleEnabled,
                HasIAM = _applicationLicense.IsActiveDirectoryModuleEnabled,
                HasAssetManagement = _applicationLicense.IsAssetManagementModuleEnabled,
                IsCloud = _applicationLicense.DeploymentEnvironment == 0, //0 => Cloud
                SiteId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(
                    Domain.Common.Globals.Globals.ApplicationParameter.SiteId,
                    createIfParameterDoesntExist: false
                ),
                CanSubmitAgentRequest = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                    Domain.Common.Globals.Globals.ApplicationParameter.AllowAgentRequests,
                    false,
                    createIfParameterDoesntExist: false
                ),
                IsTeamLicense = _applicationLicense.IsProductivityModelEnabled
            }
        );

        return response;
    }
}
