/*
 * Issue-type paging and sorting model that adds no members and only closes the generic paged
 * filter base over issue-type sort options.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes;

[SwaggerSchema("__PageAndSort")]
public class IssueTypePageAndSortDTO : PagedFilterBaseDTO<IssueTypeSortOptionsDTO> { }
