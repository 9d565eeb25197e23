using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueType.</summary>
public class PagedIssueTypeResponse : PagedApiResponse<IEnumerable<DTO.IssueTypes.IssueTypeDTO>> { }
