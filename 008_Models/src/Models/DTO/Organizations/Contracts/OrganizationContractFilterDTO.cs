/*
 * Contract search request that combines inherited paging and sorting with optional integer
 * criteria on Iid, Id and OrganizationId, each left null unless supplied.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations.Contracts
{
    [SwaggerSchema("__Filter")]
    public class OrganizationContractFilterDTO : OrganizationContractPageAndSortDTO
    {
        public IntCriteriaDTO? Iid { get; set; }
        public IntCriteriaDTO? Id { get; set; }
        public IntCriteriaDTO? OrganizationId { get; set; }
    }
}
