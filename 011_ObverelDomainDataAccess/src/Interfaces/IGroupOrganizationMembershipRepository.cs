/*
 * Organization-membership operations keyed by a member's int user number. Removing, adding and
 * updating a set of memberships each take the initiating user's id. A filtered, paged read also
 * takes the requesting user's id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IGroupOrganizationMembershipRepository
    {
        Task RemoveOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        Task AddOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        Task UpdateOrganizationMemberships(int memberUserNumber, IEnumerable<OrganizationMembership> memberships, string initiatingUserId);

        Task<Paged<OrganizationMembership>> GetOrganizationMemberships(OrganizationMembershipFilter filter, string requestingUserId);
    }
}
