/*
 * Adds paging and sorting to the substatus history filter. The root filter subclass adds no
 * members, only a different schema annotation.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssueSubstatusHistoryPageAndSortDTO : AdvancedFilterPageAndSortDTO<IssueSubstatusHistoryFilterDTO, IssueSubstatusHistorySortOptionsDTO> { }

[SwaggerSchema("__AdvancedFilter")]
public class IssueSubstatusHistoryRootFilterDTO : IssueSubstatusHistoryPageAndSortDTO { }
