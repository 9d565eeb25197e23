/*
 * Adds paging and sorting to the next action history filter. The root filter subclass adds no
 * members, only its own schema annotation.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssueNextActionHistoryPageAndSortDTO : AdvancedFilterPageAndSortDTO<IssueNextActionHistoryFilterDTO, IssueNextActionHistorySortOptionsDTO> { }

[SwaggerSchema("__AdvancedFilter")]
public class IssueNextActionHistoryRootFilterDTO : IssueNextActionHistoryPageAndSortDTO { }
