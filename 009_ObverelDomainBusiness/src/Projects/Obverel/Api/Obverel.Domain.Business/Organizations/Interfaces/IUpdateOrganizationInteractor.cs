/*
 * Declares one asynchronous update that takes an UpdateOrganization and the initiating user's ids
 * and returns an ExistingOrganization in a ServiceLayerResponse.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Organizations.Interfaces;

public interface IUpdateOrganizationInteractor
{
    Task<ServiceLayerResponse<ExistingOrganization>> Update(
        UpdateOrganization updateOrganization,
        IUserIds initiatingUser);
}
