/*
 * Produces user specification sets from directory lookups. The keys are a connection ID with a
 * user ID, distinguished name or login; a domain with a user ID; a scheduled import ID; or an
 * e-mail address. One further call returns a resolution container of resolvable users for a
 * connection and user ID. ExtractLdapPathTypeAndLdapPathFromDistinguishedName is synchronous and
 * splits a distinguished name into LdapServer's nested LdapPathType and the path text.
 */
using static Obverel.Domain.Business.ActiveDirectory.Interactors.LdapServer;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Models.User;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IUserSpecificationSetGeneratorDispatcher
    {
        Task<IActiveDirectoryResolutionContainer>
            GenerateResolvableUserSetForUserIdAsync(int activeDirectoryConnectionId, string userId);
        Task<UserSpecificationSet>
            GenerateUserSpecificationSetForScheduledImportIdAsync(
                int scheduledImportId);
        Task<UserSpecificationSetAndMappedPropertySets> GenerateUserSpecificationSetForDistinguishedNameAsync(
            int activeDirectoryConnectionId, string distinguishedName);
        Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(int activeDirectoryConnectionId, string userId);
        Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(string userDomain, string userId);
        /// <summary>
        /// Finds first match AD user by EmailAddress
        /// </summary>
        /// <returns>UserSpecificationSet of found user or null if user is not found</returns>
        Task<UserSpecificationSet>
            GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync(string email);
        Task<UserSpecificationSet> GenerateUserSpecificationSetForUserLoginAsync(int activeDirectoryConnectionId, string loginName);
        /// <summary>
        /// A second e-mail lookup with the same parameter and return type as the one above; its
        /// name suffix is the only visible difference.
        /// </summary>
        Task<UserSpecificationSet>
            GenerateUserSpecificationSetForFirstMatchOnEmailAddressForIEMAsync(string email);

        (LdapPathType LdapPathType, string LdapPath) ExtractLdapPathTypeAndLdapPathFromDistinguishedName(string distinguishedName);
    }
}
