using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Cause.</summary>
public class PagedCauseResponse : PagedApiResponse<IEnumerable<DTO.Causes.CauseDTO>> { }
