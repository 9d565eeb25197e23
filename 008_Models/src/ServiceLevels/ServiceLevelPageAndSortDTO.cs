/*
 * Adds no members. It closes the generic paged filter base over the service level sort options.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevels
{

    [SwaggerSchema("__PageAndSort")]
    public class ServiceLevelPageAndSortDTO : PagedFilterBaseDTO<ServiceLevelSortOptionsDTO>
    {

    }
}
