/*
 * Adds no members. It closes the generic paged filter base over the solution sort options.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Solutions
{

    [SwaggerSchema("__PageAndSort")]
    public class SolutionPageAndSortDTO : PagedFilterBaseDTO<SolutionSortOptionsDTO>
    {

    }
}
