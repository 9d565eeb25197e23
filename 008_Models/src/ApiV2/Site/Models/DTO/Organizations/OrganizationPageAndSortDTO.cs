/*
 * Binds the generic paged filter base to OrganizationSortOptionsDTO and adds nothing else;
 * OrganizationFilterDTO builds on it.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    [SwaggerSchema("__PageAndSort")]
    public class OrganizationPageAndSortDTO : PagedFilterBaseDTO<OrganizationSortOptionsDTO>
    {
    }
}
