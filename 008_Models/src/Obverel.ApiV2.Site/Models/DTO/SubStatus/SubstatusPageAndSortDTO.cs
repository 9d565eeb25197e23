/*
 * Paging and sorting options for substatus lists, with sort fields typed by
 * SubstatusSortOptionsDTO.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.SubStatus
{
    [SwaggerSchema("__PageAndSort")]
    public class SubstatusPageAndSortDTO : PagedFilterBaseDTO<SubstatusSortOptionsDTO>
    {
        
    }
}
