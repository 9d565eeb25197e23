/*
 * Returns one page of organization service contracts that match the given filter.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization.ServiceContracts;

namespace Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;

public interface IOrganizationContractsRepository
{
    Task<Paged<OrganizationServiceContract>> GetPaged(OrganizationServiceContractFilter filter);
}
