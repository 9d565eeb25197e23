using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueHubView.</summary>
public class PagedIssueHubViewResponse : PagedApiResponse<IEnumerable<DTO.IssueHub.IssueHubViewDTO>> { }
