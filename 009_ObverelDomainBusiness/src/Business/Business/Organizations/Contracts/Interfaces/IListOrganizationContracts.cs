/*
 * Declares a paged, filtered listing of organization service contracts for the initiating user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization.ServiceContracts;

namespace Obverel.Domain.Business.Organizations.Contracts.Interfaces;

public interface IListOrganizationContracts
{
    Task<PagedServiceLayerResponse<OrganizationServiceContract>> List(
        OrganizationServiceContractFilter filter,
        IUserIds initiatingUser);
}
