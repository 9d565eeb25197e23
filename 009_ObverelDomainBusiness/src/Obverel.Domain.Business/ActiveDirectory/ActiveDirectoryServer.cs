/*
 * Finds, searches and deletes stored Active Directory (LDAP) server settings, using repositories
 * for settings, import mappings and scheduled imports. Delete removes a server's import mappings
 * and scheduled imports, then the server row, all inside one transaction. The two lookup methods
 * load active servers in ascending SearchOrder. They return the first one that has a PasswordId
 * and whose connection validates through an interactor built by the server factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.ActiveDirectory.Exceptions;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.ActiveDirectory
{
    public class ActiveDirectoryServer : IActiveDirectoryServer
    {
        /// <summary>
        /// Shared by both lookup methods as the message of the NoServerAvailableException they
        /// throw when no server validates.
        /// </summary>
        private const string _noConnectionEstablished = "Active Directory is turned on, but no valid connection could be established. Contact your administrator.";
        private readonly ILdapSettingsRepository _ldapSettingsRepository;
        private readonly ILdapServerFactory _ldapServerFactory;
        private readonly ITransactionManager _transactionManager;
        private readonly IActiveDirectoryImportMappingRepository _mappingRepository;
        private readonly IActiveDirectoryScheduledImportRepository _scheduledImportRepository;
        private readonly ILogger<ActiveDirectoryServer> _logger;

        public ActiveDirectoryServer
        (
            ILdapSettingsRepository ldapSettingsRepository,
            ILdapServerFactory ldapServerFactory,
            ITransactionManager transactionManager,
            IActiveDirectoryImportMappingRepository mappingRepository,
            IActiveDirectoryScheduledImportRepository scheduledImportRepository,
            ILogger<ActiveDirectoryServer> logger
        )
        {
            _ldapSettingsRepository = ldapSettingsRepository;
            _ldapServerFactory = ldapServerFactory;
            _transactionManager = transactionManager;
            _mappingRepository = mappingRepository;
            _scheduledImportRepository = scheduledImportRepository;
            _logger = logger;
        }

        public async Task<IEnumerable<LdapSettings>> Search(LdapSettingsFilter filter)
        {
            var response = await _ldapSettingsRepository.Search(filter);

            return response.Items;
        }

        public async Task Delete(int serverId, string initiatingUserId)
        {
            // Zero and negative ids are rejected before any transaction is opened.
            if (serverId <= 0)
            {
                throw new Exception("Invalid Active Directory ServerID passed to Delete method.");
            }

            // Running every delete in one transaction lets the dependent mappings, the schedules
            // and the server record be removed as a unit.
            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                // The mappings come back grouped in a dictionary of dictionaries; each inner
                // mapping is deleted by its ADTemplatesID, and both index arguments go unused.
                GetObveRelToADMappings(serverId).ForEachWithIndex((mappingCollection, i) => mappingCollection.Value.ForEachWithIndex((mapping, x) => _mappingRepository.Delete(mapping.Value.ADTemplatesID, initiatingUserId)));

                (await GetScheduledImports()).Where(import => import.ADParametersID == serverId).ForEachWithIndex((import, i) => _scheduledImportRepository.Delete(import.ScheduleID, initiatingUserId));

                // The server settings are deleted last, after the records that refer to it.
                await _ldapSettingsRepository.Delete(serverId, initiatingUserId);
            });
        }

        public async Task<LdapSettings> GetFirstConnectedServerBasedOnSearchOrderByDomainName(string domainName)
        {
            // A null, empty or whitespace domain returns null instead of throwing
            // NoServerAvailableException.
            if (string.IsNullOrWhiteSpace(domainName))
            {
                return null;
            }

            // The repository query asks for active servers with an exact domain match, ordered by
            // SearchOrder ascending, so that the first server to validate is the preferred one.
            var connectedServers = await _ldapSettingsRepository.Search(new LdapSettingsFilter()
            {
                Domain = new StringFilter()
                {
                    Type = StringMatchType.ExactMatch,
                    Values = new List<string>() { domainName }
                },
                IsActive = true,
                Sorts = new List<Domain.Models.Filters.Sort<LdapSettingsSortOptions>>()
                {
                    new Domain.Models.Filters.Sort<LdapSettingsSortOptions>(LdapSettingsSortOptions.SearchOrder, Domain.Models.Filters.SortDirection.Ascending)
                }
            });
            
            // TotalItems is the count the repository reports, which may differ from the number of
            // items actually returned.
            _logger.LogDebug("Searching for connected AD servers with domain {DomainName}. Found {Count} servers.", domainName, connectedServers.TotalItems);
            
            // This narrows the list again in memory with a case-insensitive prefix test, so a
            // domain "corp" keeps a server whose Domain is "CORP".
            var connectedAdServersByDomain = connectedServers.Items.Where(l => l.Domain.StartsWith(domainName, StringComparison.InvariantCultureIgnoreCase)).ToList();

            // Servers without a stored PasswordId are skipped without a connection attempt.
            foreach (var adServer in connectedAdServersByDomain.Where(adServer => adServer.PasswordId.HasValue))
            {
                // The no-failover interactor tests this one server, so a failure moves the loop on
                // to the next server in SearchOrder.
                var adServiceInteractor = await _ldapServerFactory.FromServerIdWithNoFailoverAsync(adServer.Id);

                _logger.LogDebug("Attempting to validate connection for AD server with ID {ServerId} and Domain {Domain}", adServer.Id, adServer.Domain);

                if (adServiceInteractor.ValidateConnection(adServer.Id).IsValidConnection)
                {
                    _logger.LogDebug("Found connected AD server with ID {ServerId} and Domain {Domain}", adServer.Id, adServer.Domain);

                    return adServer;
                }
            }

            // Reached when the list is empty, when no server has a password, or when every
            // connection check fails.
            throw new NoServerAvailableException(_noConnectionEstablished);
        }

        public async Task<LdapSettings> GetFirstConnectedServerBasedOnSearchOrder()
        {
            // This goes through the public Search, which returns only Items, and applies no domain
            // filter, so any active server can be chosen.
            var connectedServers = await Search(new LdapSettingsFilter()
            {
                IsActive = true,
                Sorts = new List<Domain.Models.Filters.Sort<LdapSettingsSortOptions>>()
                {
                    new Domain.Models.Filters.Sort<LdapSettingsSortOptions>(LdapSettingsSortOptions.SearchOrder, Domain.Models.Filters.SortDirection.Ascending)
                }
            });

            foreach (var adServer in connectedServers)
            {
                if (adServer.PasswordId.HasValue)
                {
                    var adServiceInteractor = await _ldapServerFactory.FromServerIdWithNoFailoverAsync(adServer.Id);

                    if (adServiceInteractor.ValidateConnection(adServer.Id).IsValidConnection)
                    {
                        _logger.LogDebug("Found connected AD server with ID {ServerId} and Domain {Domain}", adServer.Id, adServer.Domain);

                        return adServer;
                    }
                }
            }

            throw new NoServerAvailableException(_noConnectionEstablished);
        }

        /// <summary>
        /// Wraps the repository call that returns all mappings for one server, keyed by string at
        /// both levels.
        /// </summary>
        private Dictionary<string, Dictionary<string, ViewActiveDirectoryImportMapping>> GetObveRelToADMappings(int serverId)
        {
            return _mappingRepository.GetAllObveRelToADMappings(serverId);
        }

        /// <summary>
        /// Returns the scheduled imports for every server; callers filter them by server id.
        /// </summary>
        private async Task<IEnumerable<ViewActiveDirectoryScheduledImport>> GetScheduledImports()
        {
            return await _scheduledImportRepository.GetAll();
        }
    }
}
