/*
 * Works out which LDAP domain settings can be offered for user import. Active settings qualify
 * directly. Inactive settings qualify only when an active ADFS authentication provider exists for
 * the same domain. Both lists are reduced to one settings entry per domain, the one with the
 * lowest SearchOrder, before being combined.
 */
using System.Linq;
using Obverel.Domain.DataAccess.Repository.Authentication.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Business.IdentityManagement.Interfaces;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.Models.Filters.FieldFilters;
namespace Obverel.Domain.Business.IdentityManagement
{
    public class AdUserImportInteractor : IAdUserImportInteractor
    {
        private readonly ILdapSettingsRepository _ldapSettingsRepository;
        private readonly IAuthenticationProvidersRepository _authenticationProvidersRepository;

        public async Task<IEnumerable<LdapSettings>> GetAdDomainsAvailableForImport()
        {
            var activeDomains = await GetAllActiveADDomains();
            var activatableDomains = await GetAllInActiveADDomainsWithActiveAdfsMatchingDomain();

            // Union drops items that are equal under the default equality for LdapSettings.
            // Because the two lists come from separate active and inactive searches, a domain with
            // both kinds of settings can appear once in each.
            return activeDomains.Union(activatableDomains);
        }

        public AdUserImportInteractor(ILdapSettingsRepository ldapSettingsRepository, IAuthenticationProvidersRepository authenticationProvidersRepository)
        {
            _ldapSettingsRepository = ldapSettingsRepository;
            _authenticationProvidersRepository = authenticationProvidersRepository;
        }

        private async Task<List<LdapSettings>> GetAllActiveADDomains()
        {
            var result = await _ldapSettingsRepository.Search(new LdapSettingsFilter()
            {
                IsActive = true,
                ReturnAll = true
            });

            // For example, two active settings for one domain with SearchOrder 3 and 1 collapse to
            // the one with SearchOrder 1.
            return result.Items
                .GroupBy(ad => ad.Domain)
                .Select(g => g.OrderBy(ad => ad.SearchOrder)
                .FirstOrDefault()).ToList();
        }

        private async Task<List<LdapSettings>> GetAllInActiveADDomainsWithActiveAdfsMatchingDomain()
        {
            var result = await _authenticationProvidersRepository.Search(new AuthenticationProviderRootFilter()
            {
                PageSize = 100,
                Filter = new AuthenticationProviderFilter()
                {
                    IsActive = true,
                    ProviderType = new Models.Filters.FieldFilters.EnumFilter<Models.AuthenticationProvider.ProviderType>()
                    {
                        Type = EnumMatchType.Any,
                        Values = new List<Models.AuthenticationProvider.ProviderType>() { Models.AuthenticationProvider.ProviderType.ADFS }
                    }
                }
            });
            // Only the domain values of the active ADFS providers are kept, and they form the
            // match list for the inactive settings below.
            var activeAdfsDomains = result.Items.Select(ap => ap.Domain).ToList();

            var allInactiveDomains = await _ldapSettingsRepository.Search(new LdapSettingsFilter()
            {
                IsActive = false,
                ReturnAll = true
            });

            // Inactive settings are grouped and reduced the same way as the active ones. The
            // Contains test then keeps a domain only when its Domain equals, under default
            // equality, one of the ADFS provider domains.
            return allInactiveDomains.Items.GroupBy(ad => ad.Domain)
            .Select(g => g.OrderBy(ad => ad.SearchOrder).FirstOrDefault()).Where(ad => ad != null && activeAdfsDomains.Contains(ad.Domain)).ToList();
        }
    }
}
