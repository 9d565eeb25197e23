/*
 * Creates ILdapServer objects from stored LDAP settings, and both public methods wrap the result
 * in a TracingLdapServer. The requested id is first used to look up its domain, and then the
 * repository returns the settings rows of that domain, active ones only unless inactive rows are
 * requested. FromServerIdAsync fails over: it probes each row with the connection interactor and
 * builds a server from the first one that connects, otherwise it throws
 * NoServerAvailableException. FromServerIdWithNoFailoverAsync picks the row whose id matches and
 * builds it without probing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.ActiveDirectory.Exceptions;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Obverel.Domain.SecureStorage.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.ActiveDirectory.Factories
{
    public class LdapServerFactory :
        ILdapServerFactory
    {
        /// <summary>
        /// Marks where the domain-component suffix of a distinguished name starts; used by
        /// GetDomainControllerPortionOfPath.
        /// </summary>
        private const string _domainControllerStringIdentifier = ",dc=";
        private readonly ILdapSettingsRepository _ldapSettingsRepository;
        private readonly ISecureStorage _secureStorage;
        private readonly ITracingInteractor _tracingInteractor;
        private readonly ILdapConnectionInteractor _ldapConnectionInteractor;
        private readonly ILogger<LdapServerFactory> _logger;

        public LdapServerFactory(ILdapSettingsRepository ldapSettingsRepository, ISecureStorage secureStorage, ITracingInteractor tracingInteractor, ILdapConnectionInteractor ldapConnectionInteractor, ILogger<LdapServerFactory> logger)
        {
            _ldapSettingsRepository = ldapSettingsRepository;
            _secureStorage = secureStorage;
            _tracingInteractor = tracingInteractor;
            _ldapConnectionInteractor = ldapConnectionInteractor;
            _logger = logger;
        }

        private async Task<ILdapServer> CreateWrappedLdapServerAsync(int serverId)
        {
            return new TracingLdapServer(await CreateILdapServerAsync(serverId), _tracingInteractor);
        }

        /// <summary>
        /// A null UseSsl counts as false, so only an explicit true selects SSL.
        /// </summary>
        private static LdapSecurity GetConfiguredLdapSecuritySettings(LdapSettings settings)
        {
            return (settings.UseSsl ?? false) ?
                       LdapSecurity.SecureSocketsLayer :
                       LdapSecurity.None;
        }

        private Uri BuildServerConnectionUri(LdapSettings settings)
        {
            var uriBuilder = new UriBuilder("ldap", settings.Server);

            if (settings.UseSsl ?? false)
            {
                if (int.TryParse(settings?.SslPort.ToString() ?? "", out var result)) uriBuilder.Port = result;
            }

            return new Uri(uriBuilder.Uri, GetDomainControllerPortionOfPath(settings.AdminId));
        }

        /// <summary>
        /// IndexOf finds the first ",dc=" in any letter case, and the +1 skips the comma, so
        /// cn=svc,DC=corp,DC=local gives DC=corp,DC=local. When the marker is absent, -1 + 1 is 0
        /// and the whole string is returned.
        /// </summary>
        private static string GetDomainControllerPortionOfPath(string userPath)
        {
            var index = userPath.IndexOf(_domainControllerStringIdentifier,
                                         StringComparison.InvariantCultureIgnoreCase) + 1;
            return userPath[index..];
        }

        /// <summary>
        /// Returns an empty string both when no password id is stored and when decryption fails.
        /// The log records only the success flag.
        /// </summary>
        private async Task<string> GetDecryptedPassword(Guid? passwordId)
        {
            if (!passwordId.HasValue) return string.Empty;

            var result = await _secureStorage.RetrieveAsStringAsync(passwordId.Value);
            _logger.LogDebug("Decrypted password for ID {PasswordId}: {WasSuccessful}", passwordId, result.WasDecryptionSuccessful);
            return result.WasDecryptionSuccessful ? result.Data : string.Empty;
        }

        /// <summary>
        /// Makes two repository searches: one for the domain of serverId, then one for all settings
        /// whose domain matches it. With includeInactive false, both searches are limited to active
        /// rows, so the first search finds nothing for an inactive serverId.
        /// </summary>
        private async Task<IEnumerable<LdapSettings>> GetConnectionsForIdAsync(int serverId, bool includeInactive = false)
        {
            var domain = await GetDomainFromId(serverId, includeInactive);
            var query = new LdapSettingsFilter { Domain = global::Obverel.Domain.Models.Filters.FieldFilters.StringFilter.MatchAny(domain) };

            if (!includeInactive)
            {
                query.IsActive = true;
            }

            var connections = (await _ldapSettingsRepository.Search(query)).Items;
            _logger.LogDebug("Retrieved {Count} LDAP connections for server ID {ServerId} with domain {Domain}", connections.Count(), serverId, domain);
            return connections;
        }

        private async Task<string> GetDomainFromId(int serverId, bool includeInactive = false)
        {
            var query = new LdapSettingsFilter { Id = serverId };

            if (!includeInactive)
            {
                query.IsActive = true;
            }

            var first = (await _ldapSettingsRepository.Search(query)).Items.FirstOrDefault();
            _logger.LogDebug("Retrieved domain for server ID {ServerId}: {Domain}", serverId, first?.Domain);
            return first?.Domain ?? string.Empty;
        }

        /// <summary>
        /// Rows are tried in the order the repository returns them. The first row that passes
        /// IsConnectionActive is used, and the rows after it are not probed.
        /// </summary>
        private async Task<ILdapServer> CreateILdapServerAsync(int serverId)
        {
            var connections = await GetConnectionsForIdAsync(serverId);

            foreach (var connection in connections)
            {
                if (!await IsConnectionActive(connection)) continue;

                return await CreateConcreteLdapServer(connection);
            }

            throw new NoServerAvailableException();
        }

        private Task<ILdapServer> CreateConcreteLdapServer(LdapSettings settings)
        {
            return CreateConcreteLdapServer(settings, false);
        }

        private async Task<ILdapServer> CreateConcreteLdapServer(LdapSettings settings, bool includeInactive)
        {
            var securitySettings = GetConfiguredLdapSecuritySettings(settings);
            var decryptedPassword = await GetDecryptedPassword(settings.PasswordId);

            return new LdapServer(BuildServerConnectionUri(settings), settings.UserId, settings.AdminId,
                settings.Domain, decryptedPassword, securitySettings, _tracingInteractor, _ldapConnectionInteractor);
        }

        /// <summary>
        /// Probes with CanConnect, using the server that LdapServer.GetServerFromUri extracts from
        /// the built URI, the bind user id, the decrypted password and the configured security
        /// mode.
        /// </summary>
        private async Task<bool> IsConnectionActive(LdapSettings settings)
        {
            var decryptedPassword = await GetDecryptedPassword(settings.PasswordId);

            var serverUri = BuildServerConnectionUri(settings);
            return _ldapConnectionInteractor.CanConnect(
                LdapServer.GetServerFromUri(serverUri),
                settings.UserId, decryptedPassword,
                GetConfiguredLdapSecuritySettings(settings));
        }

        /// <summary>
        /// Looks among the same domain's settings for the row whose id equals serverId and builds
        /// it without a connectivity probe. With includeInactive true, an inactive row can be
        /// chosen.
        /// </summary>
        public async Task<ILdapServer> FromServerIdWithNoFailoverAsync(int serverId, bool includeInactive = false)
        {
            var settingsForConnection =
                (await GetConnectionsForIdAsync(serverId, includeInactive))
               .SingleOrDefault(c => c.Id == serverId);

            return new TracingLdapServer(await CreateConcreteLdapServer(settingsForConnection, includeInactive), _tracingInteractor);
        }

        public Task<ILdapServer> FromServerIdAsync(int serverId)
        {
            return CreateWrappedLdapServerAsync(serverId);
        }
    }
}
