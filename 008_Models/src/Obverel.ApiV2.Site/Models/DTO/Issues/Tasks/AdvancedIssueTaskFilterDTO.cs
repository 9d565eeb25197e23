/*
 * Advanced filter request for issue tasks, reusing the page-and-sort shape unchanged.
 */
using System.Diagnostics.CodeAnalysis;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
[SwaggerSchema("__AdvancedFilter")]
public class AdvancedIssueTaskFilterDTO : IssueTaskPageAndSortDTO;
