using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Substatus.</summary>
public class PagedSubstatusResponse : PagedApiResponse<IEnumerable<DTO.SubStatus.SubstatusDTO>> { }
