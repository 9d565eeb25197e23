using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Location.</summary>
public class PagedLocationResponse : PagedApiResponse<IEnumerable<DTO.Locations.LocationDTO>> { }
