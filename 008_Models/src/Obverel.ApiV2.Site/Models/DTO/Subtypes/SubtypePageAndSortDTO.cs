/*
 * Paging and sorting for subtype lists; SubtypeFilterDTO adds its field criteria on top of it.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Subtypes
{
    [SwaggerSchema("__PageAndSort")]
    public class SubtypePageAndSortDTO : PagedFilterBaseDTO<SubtypeSortOptionsDTO>
    {

    }
}
