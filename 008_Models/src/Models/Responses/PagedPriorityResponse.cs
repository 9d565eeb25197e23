using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Priority.</summary>
public class PagedPriorityResponse : PagedApiResponse<IEnumerable<DTO.Priorities.PriorityDTO>> { }
