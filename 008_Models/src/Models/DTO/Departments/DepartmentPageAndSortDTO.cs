/*
 * Adds no members; PagedFilterBaseDTO supplies everything, closed over DepartmentSortOptionsDTO.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Departments;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__PageAndSort")]
public class DepartmentPageAndSortDTO : PagedFilterBaseDTO<DepartmentSortOptionsDTO> { }
