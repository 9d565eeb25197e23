/*
 * One query: the group memberships of the user with the given string id, as ViewGroupMember
 * records.
 */
using Obverel.Domain.Models.Group.GroupsMembers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Groups.GroupsMembers.Interfaces
{
    public interface IGroupsMembersRepository
    {
        Task<IEnumerable<ViewGroupMember>> GetUsersGroupMemberships(string userId);
    }
}
