using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of TaskGroup.</summary>
public class PagedTaskGroupResponse : PagedApiResponse<IEnumerable<DTO.Tasks.TaskGroups.TaskGroupDTO>> { }
