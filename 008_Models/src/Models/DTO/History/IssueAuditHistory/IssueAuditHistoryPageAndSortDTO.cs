/*
 * Same pattern for issue audit history: paging, sorting, and a Filter that starts as a new
 * IssueAuditHistoryFilterDTO.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssueAuditHistoryPageAndSortDTO : AdvancedFilterPageAndSortDTO<IssueAuditHistoryFilterDTO, IssueAuditHistorySortOptionsDTO> { }

/// <summary>
/// The same shape exposed under the AdvancedFilter schema label.
/// </summary>
[SwaggerSchema("__AdvancedFilter")]
public class AdvancedAuditHistoryFilterDTO : IssueAuditHistoryPageAndSortDTO { }
