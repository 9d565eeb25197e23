/*
 * Paging and sorting for task group lists; TaskGroupFilterDTO adds its criteria on top of it.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Tasks.TaskGroups
{
    [Swashbuckle.AspNetCore.Annotations.SwaggerSchema("__AdvancedFilter_PageAndSort")]
    public class TaskGroupPageAndSortDTO : PagedFilterBaseDTO<TaskGroupSortOptionsDTO>
    {
        
    }
}
