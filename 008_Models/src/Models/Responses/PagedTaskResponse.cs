using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Task.</summary>
public class PagedTaskResponse : PagedApiResponse<IEnumerable<DTO.Tasks.TaskDTO>> { }
