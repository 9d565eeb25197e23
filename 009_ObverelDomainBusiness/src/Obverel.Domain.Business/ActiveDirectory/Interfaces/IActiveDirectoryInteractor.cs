using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Models.User;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.ActiveDirectory.Interfaces
{
    public interface IActiveDirectoryInteractor
    {
        /// <summary>
        /// Retrieves UserSpecificationSet which corresponds to the user DN having the given name valued for the distinguishedName attribute from the active directory server associated with the corresponding connection identifier.
        /// This method applies active directory mapping and user import rules to generate the resulting output.
        /// </summary>
        /// <param name="activeDirectoryConnectionId">the identifier of the active directory connection based upon the Obverel.Domain.DataAccess.Repository.IdentityManagement.tbl_AD_Parameter table</param>
        /// <param name="distinguishedName">the distinguished name of which we want to create a UserSpecificationSet instance.</param>
        /// <returns>a task representing the execution of the asynchronous method.</returns>
        Task<UserSpecificationSetAndMappedPropertySets> GenerateUserSpecificationSetForDistinguishedNameAsync(
            int activeDirectoryConnectionId, string distinguishedName);
        Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(
            int activeDirectoryConnectionId, string userId);

        /// <summary>
        /// This code attempts to find a user in the AD by the specified mail attribute. The first found user via first serach server defined by activeDirectoryConnectionId
        /// will be returned
        /// </summary>
        /// <returns>null if user is not found for the given mail attribute otherwise returns corresponding UserSpecificationSet for the found user</returns>
        Task<UserSpecificationSet> GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync(int activeDirectoryConnectionId, string email);
        Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(
            string userDomain, string userId);
        Task<IActiveDirectoryResolutionContainer> GenerateResolvableUserSetForUserIdAsync(
            int activeDirectoryConnectionId, string userId);
        Task<UserPasswordStatus> VerifyUserPasswordAsync(
            int activeDirectoryConnectionId, string userId, string password);
        Task<ConnectionValidationResult> ValidateConnectionAsync(int activeDirectoryConnectionId, bool includeInactive = false);
        Task<UserSpecificationSet> GenerateUserSpecificationSetForUserLoginAsync(
            int domainId, string loginName);
        Task<IEnumerable<string>> GenerateOuListForServer(int activeDirectoryConnectionId);
        Task<IEnumerable<string>> GenerateGroupListForServer(int activeDirectoryConnectionId);
        Task<string> SearchForUserSamAccountByLoginAsync(int activeDirectoryConnectionId, string userLogin);
    }
}
