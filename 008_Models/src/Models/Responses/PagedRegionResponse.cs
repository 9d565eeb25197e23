using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Region.</summary>
public class PagedRegionResponse : PagedApiResponse<IEnumerable<DTO.Locations.Regions.RegionDTO>> { }
