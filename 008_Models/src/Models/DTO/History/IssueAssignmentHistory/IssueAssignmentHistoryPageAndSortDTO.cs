/*
 * Closes AdvancedFilterPageAndSortDTO over the assignment-history filter and sort options; Filter
 * starts as a new filter instance.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssueAssignmentHistoryPageAndSortDTO : AdvancedFilterPageAndSortDTO<IssueAssignmentHistoryFilterDTO, IssueAssignmentHistorySortOptionsDTO> { }

/// <summary>
/// A second schema name for the same request shape, with no added members.
/// </summary>
[SwaggerSchema("__AdvancedFilter")]
public class IssueAssignmentHistoryRootFilterDTO : IssueAssignmentHistoryPageAndSortDTO { }
