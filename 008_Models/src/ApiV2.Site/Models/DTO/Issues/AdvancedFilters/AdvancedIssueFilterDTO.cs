/*
 * Advanced issue filter model that adds no members, reusing the issue paging-and-sorting model
 * under its own Swagger schema description.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

[SwaggerSchema("__AdvancedFilter")]
public class AdvancedIssueFilterDTO : IssuePageAndSortDTO { }
