/*
 * Adds, updates and removes organization memberships for one member group, identified by its
 * number. Each call takes a collection of memberships and the initiating user's ids.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
namespace Obverel.Domain.Business.Groups.Interfaces;

public interface IGroupOrganizationMembershipsInteractor
{
    Task<ServiceLayerResponse> Add(int memberGroupNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);
    Task<ServiceLayerResponse> Update(int memberGroupNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);
    Task<ServiceLayerResponse> Remove(int memberGroupNumber, IEnumerable<OrganizationMembership> memberships, IUserIds initiatingUser);
}
