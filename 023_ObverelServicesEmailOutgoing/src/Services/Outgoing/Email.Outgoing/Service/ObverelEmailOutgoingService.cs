using Microsoft.Extensions.Logging;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Interfaces;

namespace Obverel.Services.Email.Outgoing.Service;

/// <summary>
/// The outgoing email service: sends the queued messages of the configured sites, then waits the
/// outgoing polling interval of the email configuration and starts again, until it is stopped.
/// </summary>
public class ObverelEmailOutgoingService
{
    private readonly OemServiceConfiguration _configuration;
    private readonly IEmailServiceConfigurationInteractor _emailServiceConfigurationInteractor;
    private readonly ILogger<ObverelEmailOutgoingService> _logger;
    private readonly IOemProcessInteractor _oemProcessInteractor;

    public ObverelEmailOutgoingService(OemServiceConfiguration configuration, IEmailServiceConfigurationInteractor emailServiceConfigurationInteractor, ILogger<ObverelEmailOutgoingService> logger, IOemProcessInteractor oemProcessInteractor)
    {
        _configuration = configuration;
        _emailServiceConfigurationInteractor = emailServiceConfigurationInteractor;
        _logger = logger;
        _oemProcessInteractor = oemProcessInteractor;
    }

    /// <summary>
    /// Runs the processing passes until <paramref name="cancellationToken"/> is cancelled (or once, if so configured).
    /// </summary>
    public async Task RunAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            // The fallback wait is kept when the pass or the interval read throws, so a failed
            // pass is retried a minute later.
            var pollingInterval = TimeSpan.FromMinutes(1);
            try
            {
                await _oemProcessInteractor.ProcessOutgoingEmail(cancellationToken);
                // The interval is reread on every pass, so a changed value applies from the next
                // wait without a restart.
                pollingInterval = TimeSpan.FromMilliseconds(_emailServiceConfigurationInteractor.ReadOutgoingEmailServicePollingIntervalAsMilliseconds(
                    _emailServiceConfigurationInteractor.ReadEmailConfigurationFromConfigurationFile()));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Outgoing email processing failed: {0}", ex.Message);
            }

            // The service returns after a single pass, even a failed one.
            if (_configuration.RunOnce)
                return;

            // WhenAny turns a cancelled delay into a normal completion instead of a
            // TaskCanceledException; the while condition then ends the loop.
            await Task.WhenAny(Task.Delay(pollingInterval, cancellationToken));
        }
    }
}
