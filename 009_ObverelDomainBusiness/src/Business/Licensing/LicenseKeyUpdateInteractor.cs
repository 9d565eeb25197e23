/*
 * Applies a license key granted by the license server, and checks candidate keys before they are
 * applied. UpdateLicenseKey decodes the new key and adjusts user types if the team model flips. It
 * then stores the key, the raw response and its token as application parameters, and has the
 * license manager reload the license. The two check methods decode a key and compare it with the
 * stored site id or with current user counts, and they write nothing.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.LicenseServer.Models;

namespace Obverel.Domain.Business.Licensing;

public class LicenseKeyUpdateInteractor : ILicenseKeyUpdateInteractor
{
    private readonly IApplicationParameterInteractor _parameters;
    private readonly IApplicationLicense _applicationLicense;
    private readonly ILicenseKeyReader _licenseKeyReader;
    private readonly IApplicationLicenseManager _applicationLicenseManager;

    public LicenseKeyUpdateInteractor(
        IApplicationParameterInteractor parameters,
        IApplicationLicense applicationLicense,
        ILicenseKeyReader licenseKeyReader,
        IApplicationLicenseManager applicationLicenseManager
    )
    {
        _parameters = parameters;
        _applicationLicense = applicationLicense;
        _licenseKeyReader = licenseKeyReader;
        _applicationLicenseManager = applicationLicenseManager;
    }

    public void UpdateLicenseKey(
        string licenseResponse,
        AuthorizeResponseDetails licenseDetails,
        string initiatingUserId
    )
    {
        var newLicenseDetails = _licenseKeyReader.Decode(licenseDetails.LicenseKey);
        // The old flag is read from _applicationLicense before anything is written or reloaded, so
        // it still describes the license being replaced.
        UpdateUsers(newLicenseDetails.IsProductivityModelEnabled, _applicationLicense.IsProductivityModelEnabled, initiatingUserId);
        
        _parameters.SetApplicationParameter(Domain.Common.Globals.Globals.ApplicationParameter.LicenseKey,
            licenseDetails.LicenseKey,
            initiatingUserId);
        _parameters.SetApplicationParameter(Domain.Common.Globals.Globals.ApplicationParameter.LicenseResponseContent,
            licenseResponse,
            initiatingUserId);
        _parameters.SetApplicationParameter(Domain.Common.Globals.Globals.ApplicationParameter.LicenseResponseContentToken,
            licenseDetails.Token.ToString(),
            initiatingUserId);

        // This runs after all three parameters are stored, so the reloaded license reflects the
        // new key.
        _applicationLicenseManager.ReinitializeApplicationLicense();
    }

    /// <summary>
    /// Only a change of model acts. Off to on moves every non-sysadmin user to the agent type, on
    /// to off resets templates to the end-user type, and an unchanged flag does nothing.
    /// </summary>
    private void UpdateUsers(bool isNewLicenseProductivityModel, bool wasOldLicenseProductivityModel, string initiatingUserId)
    {
        if (isNewLicenseProductivityModel && !wasOldLicenseProductivityModel)
        {
            _applicationLicense.UpdateUserTypeIDForAllNonSysAdminUsersToAgentUserTypeID(initiatingUserId);
        }
        else if (!isNewLicenseProductivityModel && wasOldLicenseProductivityModel)
        {
            _applicationLicense.UpdateUserTypeIDForAllTemplatesToEndUserTypeID();
        }
    }

    /// <summary>
    /// Under a team license, end users also count against agents. With 5 agents and 20 end users, a
    /// team key expects 25 and any other key expects 5.
    /// </summary>
    private long ExpectedActiveAgentCountAfterLicenseUpdate(bool isNewLicenseTeam)
    {
        return _applicationLicense.CurrentDefinedAgentCount + (isNewLicenseTeam ? _applicationLicense.CurrentDefinedEndUserCount : 0);
    }

    public Task<bool> DoesSiteIdMatchLicenseDetails(AuthorizeResponseDetails licenseDetails)
    {
        var currentSiteId = _parameters.GetApplicationParameterValueOrDefaultAsString(
            Domain.Common.Globals.Globals.ApplicationParameter.SiteId,
            createIfParameterDoesntExist: false
        );

        // The decoded site id is compared as text with the stored parameter, so any difference in
        // string form counts as a mismatch.
        var doesMatch = _licenseKeyReader.Decode(licenseDetails.LicenseKey).SiteId.ToString() == currentSiteId;

        return Task.FromResult(doesMatch);
    }

    public Task<bool> DoesLicenseDetailsHaveSufficientAgents(AuthorizeResponseDetails newLicenseDetails)
    {
        var newLicense = _licenseKeyReader.Decode(newLicenseDetails.LicenseKey);

        var expectedActiveAgentCountAfterLicenseUpdate = ExpectedActiveAgentCountAfterLicenseUpdate(newLicense.IsProductivityModelEnabled);

        // Equality passes: a 25-agent key is sufficient when 25 are expected.
        var hasSufficientAgents = newLicense.AgentsCount >= expectedActiveAgentCountAfterLicenseUpdate;

        return Task.FromResult(hasSufficientAgents);
    }
}
