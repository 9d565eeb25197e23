/*
 * Builds LDAP server objects from a server ID. Only the first variant may return null, and it can
 * also include inactive servers.
 */
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces
{
    public interface ILdapServerFactory
    {
        Task<ILdapServer?> FromServerIdWithNoFailoverAsync(int serverId, bool includeInactive = false);
        Task<ILdapServer> FromServerIdAsync(int serverId);
    }
}
