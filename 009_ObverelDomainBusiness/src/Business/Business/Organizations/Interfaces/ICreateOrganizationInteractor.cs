/*
 * Declares creating an organization for the initiating user, returning it as an
 * ExistingOrganization.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Organizations.Interfaces;

public interface ICreateOrganizationInteractor
{
    Task<ServiceLayerResponse<ExistingOrganization>> Create(CreateOrganization createOrganization,
        IUserIds initiatingUser);
}
