using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueTask.</summary>
public class PagedIssueTaskResponse : PagedApiResponse<IEnumerable<DTO.Issues.Tasks.IssueTaskDTO>> { }
