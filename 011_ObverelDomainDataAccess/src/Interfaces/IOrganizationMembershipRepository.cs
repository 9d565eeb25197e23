using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// RemoveOrganizationMemberships has two overloads, keyed by string user id and by int user
    /// number. Add and update exist only for the int user number. The unfiltered
    /// GetOrganizationMemberships also takes the int user number. Its paged overload takes a filter
    /// and the requesting user id instead. SetNewPrimaryOrganizationAsPrimaryInMemberships takes
    /// initiatingUserId before oldUserId. RemoveOldPrimaryOrganizationFromMemberships takes the
    /// member first and the initiating user last. Both are strings, so swapping them still
    /// compiles. Use named arguments where several string ids stand side by side. The two
    /// visibility-limited reads share a signature: an int member user number and a string
    /// requesting user id. That means a call to the wrong one still compiles. Every write here
    /// takes the initiating user id as a string and returns a plain Task.
    /// </summary>
    public interface IOrganizationMembershipRepository
    {
        /// <summary>
        /// Removes any OrganizationMemberships for the Old User's primary organization
        /// </summary>
        /// <param name="memberUserId"></param>
        /// <param name="oldUserPrimaryOrganizationId"></param>
        Task RemoveOldPrimaryOrganizationFromMemberships(string memberUserId, int oldUserPrimaryOrganizationId, string initiatingUserId);

        /// <summary>
        /// Removes language feature pack organization memberships of a user, as specified in the memberships parameter
        /// </summary>
        /// <param name="memberUserId"></param>
        /// <param name="memberships"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task RemoveOrganizationMemberships(string memberUserId, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        /// <summary>
        /// Removes language feature pack organization memberships of a user, as specified in the memberships parameter
        /// </summary>
        /// <param name="memberUserNumber"></param>
        /// <param name="memberships"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task RemoveOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        /// <summary>
        /// Sets new primary organization of a new user as primary in the memberships
        /// </summary>
        /// <param name="newPrimaryOrganizationId"></param>
        /// <param name="initiatingUserId"></param>
        /// <param name="oldUserId"></param>
        Task SetNewPrimaryOrganizationAsPrimaryInMemberships(int newPrimaryOrganizationId, string initiatingUserId, string oldUserId);

        /// <summary>
        /// Add language feature pack organization memberships of a user, as specified in the memberships parameter
        /// </summary>
        /// <param name="memberUserNumber"></param>
        /// <param name="memberships"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task AddOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        /// <summary>
        /// Update language feature pack organization memberships of a user, as specified in the memberships parameter
        /// </summary>
        /// <param name="memberUserNumber"></param>
        /// <param name="memberships"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task UpdateOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        /// <summary>
        /// Retrieves all organization memberships for the user, if the requesting user
        /// (as determined by the HttpContextAccessor) is authorized to view them (e.g. is the user, or has sufficient
        /// security permissions).
        ///
        /// No such authorization gates are applied if the security token is invalid - e.g. if we are communicating
        /// through the API Key.
        /// </summary>
        /// <param name="memberUserNumber"></param>
        /// <returns></returns>
        Task<IEnumerable<OrganizationMembership>> GetOrganizationMemberships(int memberUserNumber);

        /// <summary>
        /// Retrieves an organization of memberships for a specific user, identified by token Number
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        Task<Paged<OrganizationMembership>> GetOrganizationMemberships(OrganizationMembershipFilter filter, string requestingUserId);

        /// <summary>
        /// Retrieves organization memberships of a user, as long as the current user is an admin
        /// </summary>
        /// <param name="memberUserNumber"></param>
        /// <param name="requestingUserId"></param>
        /// <returns></returns>
        Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSeeAsUserAdmin(int memberUserNumber, string requestingUserId);

        /// <summary>
        /// Retrieves organization memberships of a user, as long as the current user is an admin
        /// </summary>
        /// <param name="memberUserNumber"></param>
        /// <param name="requestingUserId"></param>
        /// <returns></returns>
        Task<IEnumerable<OrganizationMembership>> GetOrganizationMembershipsRequestingUserCanSee(int memberUserNumber, string requestingUserId);

        /// <summary>
        /// Takes int iids for both user and organization, unlike the string user ids used elsewhere
        /// here.
        /// </summary>
        Task<bool> IsUserInOrganization(int userIid, int organizationIid);
    }
}
