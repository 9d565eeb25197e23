/*
 * Paging and sorting for task lists; TaskFilterDTO extends it with field criteria.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Tasks
{
    [SwaggerSchema("__PageAndSort")]
    public class TaskPageAndSortDTO : PagedFilterBaseDTO<TaskSortOptionsDTO>
    {

    }
}
