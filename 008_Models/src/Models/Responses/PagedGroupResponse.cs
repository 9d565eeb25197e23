using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Group.</summary>
public class PagedGroupResponse : PagedApiResponse<IEnumerable<DTO.Groups.GroupDTO>> { }
