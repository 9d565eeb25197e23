using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of Issue.</summary>
public class PagedIssueResponse : PagedApiResponse<IEnumerable<DTO.Issues.IssueDTO>> { }
