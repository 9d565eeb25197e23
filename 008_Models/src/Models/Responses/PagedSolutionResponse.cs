using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Solution.</summary>
public class PagedSolutionResponse : PagedApiResponse<IEnumerable<DTO.Solutions.SolutionDTO>> { }
