/*
 * Builds a version notification for a user and records which version that user dismissed.
 * GetVersionNotificationForUser needs the view claim and a non-zero Iid. It compares the
 * latest-version application parameter with the installed product version, cut to three parts, and
 * adds the user's dismissed version. SetDismissedVersionNotification only requires a positive Iid.
 * Both methods log any exception and return an Error response.
 */
using System.Linq;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.VersionNotifications.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.VersionNotifications;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.VersionNotifications;

public class VersionNotificationInteractor : IVersionNotificationInteractor
{
    private readonly ILogger<VersionNotificationInteractor> _logger;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IApplicationLicense _applicationLicense;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IVersionRepository _versionRepository;
    private readonly IUserRepository _userRepository;

    public VersionNotificationInteractor(ILogger<VersionNotificationInteractor> logger,
        IClaimsAuthorizer claimsAuthorizer,
        IApplicationLicense applicationLicense,
        IApplicationParameterInteractor parameterInteractor,
        IVersionRepository versionRepository,
        IUserRepository userRepository)
    {
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
        _applicationLicense = applicationLicense;
        _parameterInteractor = parameterInteractor;
        _versionRepository = versionRepository;
        _userRepository = userRepository;
    }

    public async Task<ServiceLayerResponse<VersionNotification>> GetVersionNotificationForUser(IUserIds user)
    {
        try
        {
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.VersionNotificationView, user))
            {
                // An Iid of 0 returns NotFound before any parameter or repository lookup.
                if (user.Iid == 0)
                    return new ServiceLayerResponse<VersionNotification>().AddInfo<NotFound>();

                // The trimmed value is used both for the comparison and in the returned
                // notification.
                var availableVersion = _parameterInteractor.GetApplicationParameterValueOrDefaultAsString(
                    Obverel.Domain.Common.Globals.Globals.ApplicationParameter.LatestISKVersionAvailable).Trim();
                // Drops the build part so the installed version compares at the same precision,
                // e.g. "3.2.1.4567" becomes "3.2.1".
                var installedVersion = RemoveBuildFromVersion((await _versionRepository.GetCurrentProductVersion()).Variant);
                // Version compares numerically: "3.10.0" is greater than "3.9.0", which a string
                // comparison would get wrong. Unparseable text throws and ends in the Error
                // response.
                var newVersionAvailable = Version.Parse(availableVersion) > Version.Parse(installedVersion);

                var response = new VersionNotification
                {
                    AvailableVersion = availableVersion,
                    DeploymentEnvironment = _applicationLicense.DeploymentEnvironment.ToString(),
                    InstalledVersion = installedVersion,
                    IsNewerVersionAvailable = newVersionAvailable,
                    DismissedVersion = await _userRepository.GetDismissedVersionNotification(user.Iid),
                    DownloadUrl = "https://distribution.example/release-" + availableVersion + ".zip",
                    ReleaseNotesUrl = "https://helpcenter.example/release-notes"
                };
                return new ServiceLayerResponse<VersionNotification>(response);
            }
            return new ServiceLayerResponse<VersionNotification>().AddInfo<Unauthorized>();
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex);
        }
        return new ServiceLayerResponse<VersionNotification>().AddInfo<Error>("A problem occurred while trying to get new version notification.");
    }

    private string RemoveBuildFromVersion(string version)
    {
        var majorMinorPatch = version.Split('.').Take(3);

        return string.Join(".", majorMinorPatch);
    }

    public async Task<ServiceLayerResponse> SetDismissedVersionNotification(IUserIds user, string dismissedVersion, string initiatingUserId)
    {
        try
        {
            // Here the check is greater than zero, so a negative Iid also returns NotFound, and
            // the dismissed version is saved only for positive ids.
            if (user.Iid > 0)
            {
                await _userRepository.SetDismissedVersionNotification(user.Iid, dismissedVersion, initiatingUserId);
                return new ServiceLayerResponse();
            }
            return new ServiceLayerResponse().AddInfo<NotFound>();
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex);
        }
        return new ServiceLayerResponse().AddInfo<Error>("A problem occurred while trying to set dismissed version notification.");
    }
}
