/*
 * Region paging and sorting model: the generic paged filter base closed over region sort options,
 * with nothing added.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations.Regions;

[SwaggerSchema("__PageAndSort")]
public class RegionPageAndSortDTO : PagedFilterBaseDTO<RegionSortOptionsDTO>
{
}
