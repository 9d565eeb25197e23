/*
 * Fixes the paged filter base's sort options to PrioritySortOptionsDTO; PriorityFilterDTO builds
 * on it.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Priorities
{
    [SwaggerSchema("__PageAndSort")]
    public class PriorityPageAndSortDTO : PagedFilterBaseDTO<PrioritySortOptionsDTO>
    {
    }
}
