using Obverel.ApiV2.Site.Models.Base.Enums;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes;

[SwaggerSchema("__PageAndSort")]
public class IssueTypePageAndSortDTO : PagedFilterBaseDTO<IssueTypeSortOptionsDTO> { }
