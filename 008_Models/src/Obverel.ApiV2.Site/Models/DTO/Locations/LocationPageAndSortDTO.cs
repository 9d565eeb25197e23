/*
 * Binds the generic paged-filter base to the location sort options and adds nothing.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations;

[SwaggerSchema("__PageAndSort")]
public class LocationPageAndSortDTO : PagedFilterBaseDTO<LocationSortOptionsDTO>
{
}
