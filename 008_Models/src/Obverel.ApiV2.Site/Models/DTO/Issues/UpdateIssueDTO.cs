using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.ApiV2.Site.Models.DTO.ReferenceEntities;
using Obverel.Domain.Models.RestrictedCategories;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

public class UpdateIssueDTO : CreateIssueDTO
{
}
