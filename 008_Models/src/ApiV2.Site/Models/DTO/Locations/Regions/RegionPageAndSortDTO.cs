using Obverel.ApiV2.Site.Models.Base.Enums;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations.Regions;

[SwaggerSchema("__PageAndSort")]
public class RegionPageAndSortDTO : PagedFilterBaseDTO<RegionSortOptionsDTO>
{
}
