using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Causes
{
    /// <summary>
    /// Contains data transfer details related to paging and sorting.
    /// </summary>
    [SwaggerSchema(Description = "__PageAndSort")]
    public class CausePageAndSortDTO : PagedFilterBaseDTO<CauseSortOptionsDTO>
    {
    }
}
