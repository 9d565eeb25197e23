/*
 * Returns paged organization memberships for a single member user number or for a filter, both on
 * behalf of the initiating user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
namespace Obverel.Domain.Business.Groups.Interfaces;

public interface IGetGroupOrganizationMembershipsInteractor
{
    Task<PagedServiceLayerResponse<OrganizationMembership>>
        Get(int memberUserNumber, IUserIds initiatingUser);

    Task<PagedServiceLayerResponse<OrganizationMembership>>
        Get(OrganizationMembershipFilter filter, IUserIds initiatingUser);
}
