/*
 * Declares one asynchronous call that adds a sequence of UserOrganizationMembership entries to one
 * organization id, answering with an untyped object payload.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Organizations.Interfaces;

public interface IUserOrganizationMembershipsInteractor
{
    Task<ServiceLayerResponse<object>> Add(
        int organizationId,
        IEnumerable<UserOrganizationMembership> memberships,
        IUserIds initiatingUser);
}
