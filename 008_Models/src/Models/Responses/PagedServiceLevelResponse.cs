using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of ServiceLevel.</summary>
public class PagedServiceLevelResponse : PagedApiResponse<IEnumerable<DTO.ServiceLevels.ServiceLevelDTO>> { }
