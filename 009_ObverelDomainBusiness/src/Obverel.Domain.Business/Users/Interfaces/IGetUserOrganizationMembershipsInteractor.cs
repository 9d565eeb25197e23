/*
 * Contract for a paged, filtered listing of organization memberships requested by an initiating
 * user.
 */
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Users.Interfaces
{
    public interface IGetUserOrganizationMembershipsInteractor
    {
        Task<PagedServiceLayerResponse<OrganizationMembership>> Get(
            OrganizationMembershipFilter filter, IUserIds initiatingUser);
    }
}
