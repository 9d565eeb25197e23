/*
 * Fixes the paged filter base's sort options to ProjectSortOptionsDTO; ProjectFilterDTO builds on
 * it.
 */
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Projects
{
    [SwaggerSchema("__PageAndSort")]
    public class ProjectPageAndSortDTO : PagedFilterBaseDTO<ProjectSortOptionsDTO>
    {
    }
}
