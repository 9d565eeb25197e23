/*
 * Binds the generic paged-filter base to the contract sort options; it adds no members of its own.
 */
using Obverel.ApiV2.Site.Models.DTO;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations.Contracts
{
    [SwaggerSchema("__PageAndSort")]
    public class OrganizationContractPageAndSortDTO : PagedFilterBaseDTO<OrganizationContractSortOptionsDTO>
    {
    }
}
