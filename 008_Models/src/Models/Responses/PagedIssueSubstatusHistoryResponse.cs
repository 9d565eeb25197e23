using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueSubstatusHistory.</summary>
public class PagedIssueSubstatusHistoryResponse : PagedApiResponse<IEnumerable<DTO.History.IssueSubstatusHistory.IssueSubstatusHistoryDTO>> { }
