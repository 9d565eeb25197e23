/*
 * Declares one asynchronous call that applies a sequence of PatchRequest entries to the
 * organization with the given id and returns an ExistingOrganization.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;

namespace Obverel.Domain.Business.Organizations.Interfaces;

public interface IPatchOrganizationInteractor
{
    Task<ServiceLayerResponse<ExistingOrganization>> Patch(int organizationId, IEnumerable<PatchRequest> patchOrganization, IUserIds initiatingUser);
}
