using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Severity.</summary>
public class PagedSeverityResponse : PagedApiResponse<IEnumerable<DTO.Severities.SeverityDTO>> { }
