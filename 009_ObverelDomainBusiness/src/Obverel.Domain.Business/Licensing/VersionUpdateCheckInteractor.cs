/*
 * Runs a version check at most once per 24 hours, and only while no deployment is in progress and
 * version alerts are enabled. It fetches the latest version from the injected repository and
 * stores both the check time and that version as application parameters. Any exception is logged
 * and not rethrown, so a scheduled caller never sees a failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Licensing;

public class VersionUpdateCheckInteractor : IVersionUpdateCheckInteractor
{
    private readonly IApplicationLicense _applicationLicense;
    private readonly IApplicationParameterInteractor _parametersInteractor;
    private readonly IDateInteractor _dateTimeProvider;
    private readonly IS3VersionRepository _s3VersionRepository;
    private readonly ILogger<VersionUpdateCheckInteractor> _log;

    /// <summary>
    /// Recorded as the user behind both parameter writes.
    /// </summary>
    private const string _userId = "scheduledVersionCheck";

    public VersionUpdateCheckInteractor(
        IApplicationLicense applicationLicense,
        IDateInteractor dateTimeProvider,
        IApplicationParameterInteractor parametersInteractor,
        IS3VersionRepository s3VersionRepository,
        ILogger<VersionUpdateCheckInteractor> log
    )
    {
        _applicationLicense = applicationLicense;
        _dateTimeProvider = dateTimeProvider;
        _parametersInteractor = parametersInteractor;
        _s3VersionRepository = s3VersionRepository;
        _log = log;
    }

    public async Task CheckForNewVersion(CancellationToken cancellationToken)
    {
        try
        {
            // The gates short-circuit left to right, so the last-checked time is read only when no
            // deployment is running and alerts are enabled.
            if (IsDeploymentInProgress() || !IsUpdateEnabled() || !HasBeenMoreThan24HoursSinceLastCheck())
                return;

            var latestVersion = await _s3VersionRepository.GetLatestVersion(cancellationToken);

            // The time is written in round-trip "O" form so it parses back later. It is written
            // only after the fetch succeeds, so a failed fetch is retried on the next run.
            _parametersInteractor.SetApplicationParameter(
                Globals.ApplicationParameter.VersionUpdateLastChecked,
                _dateTimeProvider.GetNow().ToString("O"),
                _userId
            );

            _parametersInteractor.SetApplicationParameter(
                Globals.ApplicationParameter.LatestVersion,
                latestVersion,
                _userId
            );
        }
        catch (Exception e)
        {
            _log.Error("Error checking for new version", e);
        }
    }

    private bool IsDeploymentInProgress()
    {
        // With false as the fallback, a missing parameter means no deployment is in progress.
        return _parametersInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
            Globals.ApplicationParameter.ServerDeploymentsInProgress,
            false,
            false
        );
    }

    private bool IsUpdateEnabled()
    {
        // A missing parameter leaves alerts disabled, so checks stay off until it is set.
        return _parametersInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
            Globals.ApplicationParameter.EnableVersionUpdateAlerts,
            false,
            false
        );
    }

    private bool HasBeenMoreThan24HoursSinceLastCheck()
    {
        DateTime? lastUpdateCheck = DateTime.TryParse(
            _parametersInteractor.GetApplicationParameterValueOrDefaultAsString(
                Globals.ApplicationParameter.VersionUpdateLastChecked,
                default,
                false
            ),
            out var lastUpdateCheckValue
        )
            ? lastUpdateCheckValue
            : default(DateTime?);

        // A missing or unparseable timestamp counts as never checked. A last check at 09:00
        // yesterday with now at 09:30 gives 24h30m, so the check runs; exactly 24 hours does not.
        return !lastUpdateCheck.HasValue
            || (_dateTimeProvider.GetNow() - lastUpdateCheck.Value) > TimeSpan.FromHours(24);
    }
}
