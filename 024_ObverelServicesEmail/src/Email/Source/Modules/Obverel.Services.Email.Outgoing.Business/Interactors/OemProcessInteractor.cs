/*
 * Runs one outgoing e-mail pass across the configured sites. ProcessOutgoingEmail reads the site
 * list and a parallelism limit from the configuration interactor, then hands each site to the
 * ForEachAsync extension, which calls ProcessSiteForOutgoingEmail for it. For a site, the resolver
 * factory builds a site-specific process and a license compliance interactor. Compliance is
 * checked first, and only a compliant site has its outgoing mail server looked up and its send
 * results gathered and logged. An exception during that work is logged under the site's logging
 * scope and is not rethrown.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Containers;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Outgoing.Business.Interactors
{
    public class OemProcessInteractor : IOemProcessInteractor
    {
        private readonly ILogger<OemProcessInteractor> _logger;
        private readonly IEmailServiceConfigurationInteractor _emailServiceConfigurationInteractor;
        private readonly ISiteSpecificResolverFactory _siteSpecificResolverFactory;

        public OemProcessInteractor(ILogger<OemProcessInteractor> logger, IEmailServiceConfigurationInteractor emailServiceConfigurationInteractor, ISiteSpecificResolverFactory siteSpecificResolverFactory)
        {
            _logger = logger;
            // Only this dependency is null-checked; a null argument throws
            // InvalidOperationException with the parameter name at construction.
            _emailServiceConfigurationInteractor = emailServiceConfigurationInteractor ?? throw new InvalidOperationException(nameof(emailServiceConfigurationInteractor));
            _siteSpecificResolverFactory = siteSpecificResolverFactory;
        }

        public async Task ProcessOutgoingEmail(CancellationToken cancellationToken)
        {
            // A token that is already cancelled skips the whole pass, including the configuration
            // read.
            if(!cancellationToken.IsCancellationRequested) { await ProcessSitesForOutgoingEmail(cancellationToken); }
        }

        private async Task ProcessSitesForOutgoingEmail(CancellationToken cancellationToken)
        {
            // The site list and the parallelism limit come from the same settings read, so they
            // match within one pass.
            var (sitesToProcess, maxDegreesOfParallelism) = RetrieveSitesToProcessFromEmailServiceConfigurationInteractor();

            if(!cancellationToken.IsCancellationRequested)
            {
                // Cancellation is checked once before the fan-out, and the token is also passed to
                // each site's send step. Whatever ForEachAsync returns is discarded, so the
                // per-site counts appear only in the log.
                _ = await sitesToProcess.ForEachAsync(maxDegreesOfParallelism, async siteToProcess => await ProcessSiteForOutgoingEmail(siteToProcess, cancellationToken));
            }

        }
        

        private (IEnumerable<Site> instances, int outgoingMaxDegreeOfParallelism) RetrieveSitesToProcessFromEmailServiceConfigurationInteractor()
        {
            var outgoingMaxDegreeOfParallelism = 1;

            var appSettings = _emailServiceConfigurationInteractor.ReadEmailConfigurationFromConfigurationFile();
            // ToList materializes the sites so Count can be logged and the list enumerated again
            // without querying twice.
            var sites = _emailServiceConfigurationInteractor.RetrieveSiteInstancesConfiguredForOutgoingEmailProcessing(appSettings).ToList();

            // The starting value of 1 is always overwritten here by the configured
            // OutgoingMaxDegreeOfParallelism.
            outgoingMaxDegreeOfParallelism = appSettings.Sites.OutgoingMaxDegreeOfParallelism;

            _logger.LogInformation("{0} sites were defined for outgoing e-mail processing with OutgoingMaxDegreeOfParallelism = {1}.", sites.Count, outgoingMaxDegreeOfParallelism);
            return (sites ?? Enumerable.Empty<Site>(), outgoingMaxDegreeOfParallelism);
        }

        private async Task<OutgoingEmailProcessingResultCodeStatisticsContainer> ProcessSiteForOutgoingEmail(Site siteToProcess, CancellationToken cancellationToken)
        {
            // The per-site dependencies are built outside the try, so a failure in the factory is
            // not handled by this method's catch.
            var (siteSpecificProcess, licenseComplianceInteractor) = _siteSpecificResolverFactory.GenerateSiteSpecificDependencies(siteToProcess);
            
            OutgoingEmailProcessingResultCodeStatisticsContainer? siteProcessingResult = null;

            // The site name becomes the logging scope, so every entry written while this site is
            // processed carries it.
            using (_logger.BeginScope(siteToProcess.Name))
            {
                try
                {
                   
                    // 🚫 License compliance check
                    var complianceResponse = await licenseComplianceInteractor.GetComplianceDetails();
                    // Because of short-circuiting, Data is read only when the response has no
                    // errors. An error response or an out-of-compliance license returns a
                    // container with all four counts zero and sends nothing.
                    if (complianceResponse.HasErrors || complianceResponse.Data.IsOutOfCompliance)
                    {
                        _logger.LogTrace("OEM processing failed for {0}. License out of compliance.", siteToProcess.Name);
                        return new OutgoingEmailProcessingResultCodeStatisticsContainer(siteToProcess.Name, 0, 0, 0, 0);
                    }
                    else
                    {
                        var outgoingEmailServer = await siteSpecificProcess.RetrieveOutgoingMailServerForDatabaseConnection();

                       // The server resolved from the site's database is passed on with the token,
                       // so sending can observe cancellation.
                       siteProcessingResult = await siteSpecificProcess.RetrieveEmailSendResultsForSite(outgoingEmailServer, cancellationToken);

                        _logger.LogInformation("{0} processed {1} message(s). Successful: {2}. Unsuccessful: {3}. Unsent: {4}.",
                                siteProcessingResult.SiteName,
                                siteProcessingResult.CountOfTotalOutgoingEmailMessagesProcessedForSite,
                                siteProcessingResult.CountOfOutgoingEmailMessagesProcessedForSiteWithSuccessfulResultCode,
                                siteProcessingResult.CountOfOutgoingEmailMessagesProcessedForSiteWithFailureResultCode,
                                siteProcessingResult.CountOfOutgoingEmailMessagesForSiteWithNotProcessedResultCode);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is attached to the entry, and ex.ToString() also writes its
                    // full text and stack trace into the message.
                    _logger.LogError(ex, "{0} - {1}", siteToProcess.Name, ex.ToString());
                }
            }
            // After an exception siteProcessingResult is still null, so the method returns null
            // rather than a zero-count container.
            return siteProcessingResult;
        }
    }
}
