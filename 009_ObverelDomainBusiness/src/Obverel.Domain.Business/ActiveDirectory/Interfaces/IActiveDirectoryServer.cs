using Obverel.Domain.Models.IdentityManagement.Ldap;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IActiveDirectoryServer
    {
        Task<IEnumerable<LdapSettings>> Search(LdapSettingsFilter filter);
        Task Delete(int serverId, string initiatingUserId);
        /// <summary>
        /// returns the first active server based on the search order for servers. currently all servers are searched
        /// and filtered based on domain which is why we can safely return a single ldap server
        /// </summary>
        Task<LdapSettings?> GetFirstConnectedServerBasedOnSearchOrderByDomainName(string domainName);
        /// <summary>
        /// Return the first configured and active server according to the server search order
        /// </summary>
        Task<LdapSettings?> GetFirstConnectedServerBasedOnSearchOrder();
    }
}
