using System.Diagnostics.CodeAnalysis;
using Obverel.ApiV2.Site.Models.DTO.ReferenceEntities;
using Obverel.Domain.Models.RestrictedCategories;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

public class PatchIssueDTO : PatchRequestDTO
{
}
