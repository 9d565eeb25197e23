/*
 * Issue-specific name for the patch request shape, adding no members.
 */
using System.Diagnostics.CodeAnalysis;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

public class PatchIssueDTO : PatchRequestDTO
{
}
