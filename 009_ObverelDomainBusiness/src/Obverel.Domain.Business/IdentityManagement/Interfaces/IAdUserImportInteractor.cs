/*
 * Lists the LDAP settings of domains offered for user import.
 */
using Obverel.Domain.Models.IdentityManagement.Ldap;
namespace Obverel.Domain.Business.IdentityManagement.Interfaces;

public interface IAdUserImportInteractor
{
    Task<IEnumerable<LdapSettings>> GetAdDomainsAvailableForImport();
}
