/*
 * Adds no members. It closes the generic paged filter base over the severity sort options.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Severities
{

    [SwaggerSchema("__PageAndSort")]
    public class SeverityPageAndSortDTO : PagedFilterBaseDTO<SeveritySortOptionsDTO>
    {

    }
}
