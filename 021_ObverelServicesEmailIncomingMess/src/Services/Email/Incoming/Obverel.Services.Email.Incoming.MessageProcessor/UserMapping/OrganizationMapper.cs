/*
 * Maps a sender's email address to an organization id by two lookups in order. The first is the
 * domain part, including the "@", against each organization's IEM domain. The second is the first
 * label of that domain against organization names. A stage counts only if it yields exactly one
 * non-zero id. Otherwise the miss is logged, as a warning for several hits or at debug level for
 * none, and the next stage runs. The result is 0 when neither stage succeeds.
 */
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.UserMapping
{
    public class OrganizationMapper : IOrganizationMapper
    {
        private readonly IOrganizationRepository _organizationRepository;
        private readonly ILogger<OrganizationMapper> _logger;

        public OrganizationMapper(ILogger<OrganizationMapper> logger, IOrganizationRepository organizationRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _organizationRepository = organizationRepository ?? throw new ArgumentNullException(nameof(organizationRepository));
            _logger.LogExit();
        }

        public async Task<int> DetermineOrganization(string email)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(email);


            var foundOrganizationIds = (await _organizationRepository.GetOrganizationsWithIemDomain(GetDomain(email))).ToArray();
            // Several matches are treated like no match, and the name lookup is tried as the next
            // stage.
            if (OneValidOrganizationWasFound(foundOrganizationIds))
            {
                return LogAndReturnResult(foundOrganizationIds);
            }
            LogFailureToMatchOrganizationByDomain(foundOrganizationIds);

            foundOrganizationIds = (await _organizationRepository.GetOrganizationsWithMatchingName(GetDomainName(email))).ToArray();
            if (OneValidOrganizationWasFound(foundOrganizationIds))
            {
                return LogAndReturnResult(foundOrganizationIds);
            }
            LogFailureToMatchOrganizationByName(foundOrganizationIds);

            _logger.LogDebug("Domain could not be matched to an organization");
            _logger.LogExit();

            // 0 is the "no organization" result, the same value that a lone result of 0 from the
            // repository is rejected for.
            return 0;
        }

        /// <summary>
        /// Example: [7] passes, while [7, 9], [0] and [] fail.
        /// </summary>
        private static bool OneValidOrganizationWasFound(int[] foundOrganizationIds) => (foundOrganizationIds.Length == 1 && foundOrganizationIds[0] != 0);

        /// <summary>
        /// Ends the LogEntry scope opened in DetermineOrganization, so the success paths return
        /// here rather than falling through to the later LogExit.
        /// </summary>
        private int LogAndReturnResult(int[] foundOrganizationIds)
        {
            _logger.LogOutgoingValues(new { organizationId = foundOrganizationIds[0] });
            _logger.LogExit();
            return foundOrganizationIds[0];
        }

        private void LogFailureToMatchOrganizationByDomain(int[] foundOrganizationIds)
        {
            // A single result of 0 also lands in the "no organizations" branch.
            if (foundOrganizationIds.Length > 1)
            {
                _logger.LogWarning($"Found {foundOrganizationIds.Length} organizations where the organization IEM domain matches incoming 'from address' domain");
            }
            else
            {
                _logger.LogDebug("No organizations had an IEM domain that matched incoming 'from address' domain");
            }
        }
        private void LogFailureToMatchOrganizationByName(int[] foundOrganizationIds)
        {
            if (foundOrganizationIds.Length > 1)
            {
                _logger.LogWarning($"Found {foundOrganizationIds.Length} organizations where the organization name matches incoming 'from address' domain");
            }
            else
            {
                _logger.LogDebug("No organizations had an organization name that matched incoming 'from address' domain");
            }
        }

        private static string GetDomainName(string emailAddress)
        {
            var domain = GetDomain(emailAddress);

            var dotIndex = domain.IndexOf(".", StringComparison.Ordinal);

            // Substring starts at 1 to skip the "@" that GetDomain keeps. Example: "@example.com"
            // has its dot at 8, so Substring(1, 7) gives "example". "@localhost" has no dot and
            // gives "localhost".
            return dotIndex < 0 ? domain.Substring(1) : domain.Substring(1, dotIndex - 1);
        }

        /// <summary>
        /// Keeps the "@" in the result. The address must contain "@"; otherwise IndexOf returns -1
        /// and Substring throws.
        /// </summary>
        private static string GetDomain(string emailAddress) => emailAddress.Substring(emailAddress.IndexOf("@", StringComparison.Ordinal));
    }
}
