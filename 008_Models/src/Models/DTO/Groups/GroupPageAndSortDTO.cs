/*
 * Closes PagedFilterBaseDTO over GroupSortOptionsDTO; GroupFilterDTO derives from it to add
 * per-field criteria.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Groups;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__PageAndSort")]
public class GroupPageAndSortDTO : PagedFilterBaseDTO<GroupSortOptionsDTO> { }
