using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueAssignmentHistory.</summary>
public class PagedIssueAssignmentHistoryResponse : PagedApiResponse<IEnumerable<DTO.History.IssueAssignmentHistory.IssueAssignmentHistoryDTO>> { }
