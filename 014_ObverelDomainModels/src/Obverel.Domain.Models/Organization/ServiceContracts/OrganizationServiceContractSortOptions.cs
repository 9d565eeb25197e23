/*
 * Service contract sort fields: Id 0 through ContractName 3.
 */
namespace Obverel.Domain.Models.Organization.ServiceContracts
{
    public enum OrganizationServiceContractSortOptions
    {
        Id,
        OrganizationId,
        BeginDate,
        ContractName
    }
}
