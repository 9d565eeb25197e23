using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models;

/// <summary>Swagger schema of one page of a list of IssueAuditHistory.</summary>
public class PagedIssueAuditHistoryResponse : PagedApiResponse<IEnumerable<DTO.History.IssueAuditHistory.IssueAuditHistoryDTO>> { }
