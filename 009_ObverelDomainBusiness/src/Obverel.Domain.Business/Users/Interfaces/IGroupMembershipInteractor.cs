/*
 * Contract for reading and changing a user's group memberships.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Filters;

namespace Obverel.Domain.Business.Users.Interfaces
{
    public interface IGroupMembershipInteractor
    {
        /// <summary>
        /// Returns a paged response shaped by the filter.
        /// </summary>
        Task<PagedServiceLayerResponse<GroupMembership>>  GetGroupMembershipForUser(GroupMembershipFilter filter, IUserIds initiatingUser);

        /// <summary>
        /// Adding and removing both target the user by number and take collections of group ids,
        /// returning no payload.
        /// </summary>
        Task<ServiceLayerResponse> AddGroups(int userNbr, ICollection<int> groups, IUserIds initiatingUser);

        Task<ServiceLayerResponse> RemoveGroups(int userNbr, ICollection<int> groupsToRemove, IUserIds initiatingUser);
    }
}
