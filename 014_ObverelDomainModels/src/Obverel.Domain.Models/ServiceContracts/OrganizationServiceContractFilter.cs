/*
 * Filters organization service contracts by contract Id and organization Id, with
 * OrganizationServiceContractSortOptions supplied through FilterBase.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Organization.ServiceContracts;

public class OrganizationServiceContractFilter : FilterBase<OrganizationServiceContractSortOptions>
{
    public IntFilter Id { get; set; }
    public IntFilter OrganizationId { get; set; }
}
