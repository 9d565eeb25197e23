using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueNextActionHistory.</summary>
public class PagedIssueNextActionHistoryResponse : PagedApiResponse<IEnumerable<DTO.History.IssueNextActionHistory.IssueNextActionHistoryDTO>> { }
