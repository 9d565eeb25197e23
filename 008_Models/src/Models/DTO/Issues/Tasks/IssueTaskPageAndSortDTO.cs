/*
 * Pairs the issue task filter with the issue task sort options for paged, sorted searches.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;

[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssueTaskPageAndSortDTO : AdvancedFilterPageAndSortDTO<IssueTasksFilterDTO, IssueTaskSortOptionsDTO> { }
