/*
 * Renews the license against the license server and stores two license-related settings.
 * RenewLicense is the shared path. It asks the server for current details for the stored site id
 * and may stop when they match the loaded license. Otherwise it requests a new authorization,
 * hands a successful one to the key-update interactor, and returns fresh compliance details. Renew
 * runs that path on demand, and ScheduledRenew skips it while LastLicenseCheck is under twelve
 * hours old. The scheduled run writes that parameter through a callback only when the details
 * match or the authorization succeeds. Public methods turn any exception into a logged Error
 * response.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using static Obverel.Domain.Common.Globals.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using JWT;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Licensing;

public class LicenseRenewalInteractor : ILicenseRenewalInteractor
{
    public LicenseRenewalInteractor(
        ILogger<LicenseRenewalInteractor> logger,
        ILicenseServer licenseServer,
        IDateTimeProvider dateTimeProvider,
        IApplicationParameterInteractor parameters,
        IEmbeddedResources versionRepository,
        IClaimsAuthorizer claimsAuthorizer,
        ILicenseKeyUpdateInteractor keyUpdateInteractor,
        IApplicationLicense applicationLicense,
        ILicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor,
        ICachedParametersRepository cachedParametersRepository
    )
    {
        _cachedParametersRepository = cachedParametersRepository;
        _logger = logger;
        _licenseServer = licenseServer;
        _dateTimeProvider = dateTimeProvider;
        _parametersInteractor = parameters;
        _versionRepository = versionRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _keyUpdateInteractor = keyUpdateInteractor;
        _applicationLicense = applicationLicense;
        _licenseComplianceDetailsInteractor = licenseComplianceDetailsInteractor;
    }

    private readonly ILicenseComplianceDetailsInteractor _licenseComplianceDetailsInteractor;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IApplicationParameterInteractor _parametersInteractor;
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly ILicenseServer _licenseServer;
    /// <summary>
    /// This is an IEmbeddedResources, and RenewLicense reads the version string from it.
    /// </summary>
    private readonly IEmbeddedResources _versionRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ILicenseKeyUpdateInteractor _keyUpdateInteractor;
    private readonly ILogger<LicenseRenewalInteractor> _logger;
    private readonly IApplicationLicense _applicationLicense;

    /// <summary>
    /// Returns true if any of the ten compared values differs between the server's details and the
    /// loaded license. Values not compared here never trigger a renewal on the compare-first path.
    /// </summary>
    private bool AreNewLicenseDetailsDifferentThanCurrentLicenseValues(LicensingServiceLicenseDetails newLicense)
    {
        var currentExpirationDate = _applicationLicense.LicenseExpirationDate;
        var newLicenseExpirationDate = newLicense.LicenseExpirationDate;

        var hasExpirationDateChanged = currentExpirationDate != newLicenseExpirationDate;
        var hasAssetManagementChanged = newLicense.HasAssetManagement != _applicationLicense.IsAssetManagementModuleEnabled;
        var hasIdentityManagementChanged = newLicense.HasIdentityManagement != _applicationLicense.IsActiveDirectoryModuleEnabled;
        var hasBillingChanged = newLicense.HasBilling != _applicationLicense.IsBillingModuleEnabled;
        var hasSurveyChanged = newLicense.HasSurvey != _applicationLicense.IsSupportSurveyModuleEnabled;
        var hasAgentsCountChanged = newLicense.AgentsCount != _applicationLicense.AgentsCountParameter;
        var hasTeamChanged = newLicense.IsTeam != _applicationLicense.IsProductivityModelEnabled;
        var hasDeploymentEnvironmentChanged = newLicense.DeploymentEnvironment != _applicationLicense.DeploymentEnvironment;
        var hasIsGrandfatheredChanged = newLicense.IsGrandfathered != _applicationLicense.IsNextActionGrandfatherClauseEnabled;
        var hasIsDemoChanged = newLicense.IsDemo != _applicationLicense.IsDemoLicense;

        var hasAnyChanged = hasExpirationDateChanged ||
                            hasAssetManagementChanged ||
                            hasIdentityManagementChanged ||
                            hasBillingChanged ||
                            hasSurveyChanged ||
                            hasAgentsCountChanged ||
                            hasTeamChanged ||
                            hasDeploymentEnvironmentChanged ||
                            hasIsGrandfatheredChanged ||
                            hasIsDemoChanged;

        return hasAnyChanged;
    }

    private async Task<ServiceLayerResponse<LicenseComplianceDetails>> RenewLicense(
        string initiatingUserId,
        bool onlyUpdateLicenseIfChanged,
        Func<Task> callbackToUpdateLastLicenseCheck,
        CancellationToken cancellationToken
    )
    {
        // The same version string is sent as both the old and the new version in the authorization
        // request.
        var version = _versionRepository.GetObverelVersion().ToString();
        var response = new ServiceLayerResponse<LicenseComplianceDetails>();

        // The stored SiteId text is parsed as ulong, so a missing or non-numeric value throws. The
        // public callers catch that and report a generic Error.
        var detailsResponse = await _licenseServer.GetNewDetails(
            new LicenseServerDetailsRequest
            {
                SiteIds = [ulong.Parse(_parametersInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.SiteId, createIfParameterDoesntExist: false))],
                NewVersion = version,
                RequestId = Guid.NewGuid(),
                RequestedAt = _dateTimeProvider.GetNow()
            }, cancellationToken);

        // On failure nothing is stored and the callback is not invoked, so the next scheduled run
        // tries again.
        if (!detailsResponse.IsSuccess) return response.AddInfo<Error>("A problem occurred while trying to retrieve license details.");

        if (onlyUpdateLicenseIfChanged)
        {
            if (!AreNewLicenseDetailsDifferentThanCurrentLicenseValues(detailsResponse.Data.LicenseDetails))
            {
                // Recording the check even when nothing changed lets ScheduledRenew skip the
                // following twelve hours.
                if (callbackToUpdateLastLicenseCheck != null) await callbackToUpdateLastLicenseCheck();
                return response.AddInfo<Success>("New license details are the same as the current license.");
            }
        }

        // The request reuses the stored site id, license key and token. Guid.Parse throws if the
        // token parameter is missing or malformed.
        var serverResponse = await _licenseServer.GetNewAuthorization(
            new LicenseServerAuthorizationRequest
            {
                Sites =
                [
                    new LicenseServerAuthorizeSite
                    {
                        SiteId = _parametersInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.SiteId, createIfParameterDoesntExist: false),
                        OldVersion = version,
                        LicenseKey = _parametersInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.LicenseKey, createIfParameterDoesntExist: false),
                        Token = Guid.Parse(_parametersInteractor.GetApplicationParameterValueOrDefaultAsString(ApplicationParameter.LicenseResponseContentToken, createIfParameterDoesntExist: false))
                    }
                ],
                NewVersion = version,
                RequestId = Guid.NewGuid(),
                RequestedAt = _dateTimeProvider.GetNow()
            },
            cancellationToken);

        if (serverResponse.IsSuccess)
        {
            // UpdateLicenseKey stores the raw token and the parsed key, then reloads the license,
            // so the compliance details read below reflect the new key.
            _keyUpdateInteractor.UpdateLicenseKey(serverResponse.Data.RawToken, serverResponse.Data.Parsed, initiatingUserId);

            // The callback runs only after the key is stored, so a failed authorization leaves the
            // last-check time unchanged.
            if (callbackToUpdateLastLicenseCheck != null) await callbackToUpdateLastLicenseCheck();
        }

        // Compliance details are fetched whether or not the authorization succeeded, and the
        // server's information entries are attached to them either way.
        var complianceResponse = await _licenseComplianceDetailsInteractor.GetComplianceDetails();

        return response
            .SetData(complianceResponse.Data)
            .AddInfo(serverResponse.Information);
    }


    /// <summary>
    /// Renewal is gated by the View_License_Details claim. It runs with onlyUpdateLicenseIfChanged
    /// false and no callback, so it always requests a new authorization and never moves
    /// LastLicenseCheck.
    /// </summary>
    public async Task<ServiceLayerResponse<LicenseComplianceDetails>> Renew(IUserIds initiatingUser, CancellationToken cancellationToken)
    {
        try
        {
            var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.View_License_Details, initiatingUser);
            if (!isAuthorized) return new ServiceLayerResponse<LicenseComplianceDetails>().AddInfo<Unauthorized>("User is not authorized to update license.");

            return await RenewLicense(initiatingUser.Id, false, null, cancellationToken);
        }
        catch (Exception e)
        {
            // Any exception, including one raised by cancellation, is logged and turned into an
            // Error response instead of propagating.
            _logger.ErrorFormat("A problem occurred while trying to update the license", e);
            return new ServiceLayerResponse<LicenseComplianceDetails>().AddInfo<Error>("A problem occurred while trying to update the license");
        }
    }

    /// <summary>
    /// Returns null when the parameter is missing, empty or unparseable, which lets the scheduled
    /// check run.
    /// </summary>
    private DateTimeOffset? GetLastAutomaticLicenseCheckDate()
    {
        var hasLastCheckDate = DateTimeOffset.TryParse(
            _parametersInteractor.GetApplicationParameterValueOrDefaultAsString(
                ApplicationParameter.LastLicenseCheck,
                createIfParameterDoesntExist: false
            ),
            out var lastCheckDate
        );

        if (!hasLastCheckDate) return null;
        return lastCheckDate;
    }

    private bool IsDateTimeWithinLastTwelveHours(DateTimeOffset? time)
    {
        if (time == null) return false;
        // The cutoff is now minus 12 hours. With now at 20:00, a stored check at 09:00 is later
        // than the cutoff and skips the run, while one at exactly 08:00 or earlier does not.
        var oneHourAgo = _dateTimeProvider.GetNow().AddHours(-12);

        return time > oneHourAgo;
    }

    /// <summary>
    /// Called without a user. The twelve-hour gate and the compare-first mode keep an unchanged
    /// license from being reauthorized.
    /// </summary>
    public async Task<ServiceLayerResponse> ScheduledRenew(CancellationToken cancellationToken)
    {
        try
        {
            if (IsDateTimeWithinLastTwelveHours(GetLastAutomaticLicenseCheckDate()))
            {
                return new ServiceLayerResponse().AddInfo<Success>("Scheduled license check already performed within the last 12 hours.");
            }

            // The string ScheduledLicenseRenew is passed as the initiating user id, both here and
            // when LastLicenseCheck is written.
            return await RenewLicense("ScheduledLicenseRenew", true, () =>
                {
                    // The "u" universal sortable pattern is one that DateTimeOffset.TryParse in
                    // GetLastAutomaticLicenseCheckDate reads back.
                    _parametersInteractor.SetApplicationParameter(ApplicationParameter.LastLicenseCheck, _dateTimeProvider.GetNow().ToString("u"), "ScheduledLicenseRenew");
                    return Task.CompletedTask;
                },
                cancellationToken);
        }
        catch (Exception e)
        {
            _logger.ErrorFormat("A problem occurred while trying to automatically update the license", e);
            return new ServiceLayerResponse().AddInfo<Error>("A problem occurred while trying to automatically update the license");
        }
    }

    /// <summary>
    /// Requires Update_Automatic_License_Setting. It writes the flag as bool text, True or False,
    /// through the cached parameters repository rather than the parameters interactor used
    /// elsewhere here.
    /// </summary>
    public async Task<ServiceLayerResponse> SetAutomaticLicenseUpdate(IUserIds initiatingUser, bool isEnabled)
    {
        try
        {
            var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.Update_Automatic_License_Setting, initiatingUser);
            if (!isAuthorized) return new ServiceLayerResponse().AddInfo<Unauthorized>("User is not authorized to change the Automatic License Update setting.");

            await _cachedParametersRepository.SetApplicationParameter(
                ApplicationParameter.AutomaticLicenseUpdate,
                isEnabled.ToString(),
                initiatingUser.Id);

            return new ServiceLayerResponse();
        }
        catch (Exception e)
        {
            _logger.ErrorFormat("A problem occurred while trying to update the Automatic License Update setting", e);
            return new ServiceLayerResponse().AddInfo<Error>("A problem occurred while trying to update the Automatic License Update setting");
        }
    }

    /// <summary>
    /// Uses the same claim and storage path as SetAutomaticLicenseUpdate, for the
    /// UseCheckForNewReleases parameter. An unauthorized call writes nothing.
    /// </summary>
    public async Task<ServiceLayerResponse> SetUseCheckForNewReleases(IUserIds initiatingUser, bool isEnabled)
    {
        try
        {
            var isAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.Update_Automatic_License_Setting, initiatingUser);
            if (!isAuthorized) return new ServiceLayerResponse().AddInfo<Unauthorized>("User is not authorized to change the Check for new Releases setting.");

            await _cachedParametersRepository.SetApplicationParameter(
                ApplicationParameter.UseCheckForNewReleases,
                isEnabled.ToString(),
                initiatingUser.Id);

            return new ServiceLayerResponse();
        }
        catch (Exception e)
        {
            _logger.ErrorFormat("A problem occurred while trying to update the Check for new Releases setting", e);
            return new ServiceLayerResponse().AddInfo<Error>("A problem occurred while trying to update the Check for new Releases setting");
        }
    }
}
