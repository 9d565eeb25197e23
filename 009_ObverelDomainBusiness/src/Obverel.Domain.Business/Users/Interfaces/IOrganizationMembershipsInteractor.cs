/*
 * Contract for changing a member's organization memberships on behalf of an initiating user. The
 * member is identified by user number, and each call takes a sequence of memberships, with
 * separate add, update, remove and set operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Interfaces
{
    public interface IOrganizationMembershipsInteractor
    {
        /// <summary>
        /// Marked obsolete, so callers get a compiler warning and are directed to the paged Get on
        /// the other interface.
        /// </summary>
        [System.Obsolete("Use IGetUserOrganizationMembershipInteractor.Get instead")]
        Task<ServiceLayerResponse<IEnumerable<OrganizationMembership>>> Get(int memberUserNumber,
            IUserIds initiatingUser);

        Task<ServiceLayerResponse> Add(int memberUserNumber,
            IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);

        Task<ServiceLayerResponse> Update(int memberUserNumber,
            IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);

        Task<ServiceLayerResponse> Remove(int memberUserNumber,
            IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);

        /// <summary>
        /// Set takes one list of memberships, while the overload below takes added, removed and
        /// updated lists separately.
        /// </summary>
        Task<ServiceLayerResponse> Set(int memberUserNumber,
            IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);

        /// <summary>
        /// This overload also takes the member's string id and a primary organization id alongside
        /// the user number.
        /// </summary>
        Task<ServiceLayerResponse> Set(
            string memberUserId,
            int memberUserNumber,
            int primaryOrganizationId,
            IEnumerable<OrganizationMembership> membershipsToAdd,
            IEnumerable<OrganizationMembership> membershipsToRemove,
            IEnumerable<OrganizationMembership> membershipsToUpdate,
            IUserIds initiatingUser);
    }
}
