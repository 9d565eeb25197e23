/*
 * LDAP settings access: a paged search and a single read using the same filter type, update of a
 * settings object and delete by id, each write taking the initiating user.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces
{
    public interface ILdapSettingsRepository
    {
        Task<Paged<LdapSettings>> Search(LdapSettingsFilter filter);

        Task<LdapSettings> Get(LdapSettingsFilter filter);

        Task Update(LdapSettings ldapSettings, string initiatingUserId);

        Task Delete(int id, string initiatingUserId);

    }

}
