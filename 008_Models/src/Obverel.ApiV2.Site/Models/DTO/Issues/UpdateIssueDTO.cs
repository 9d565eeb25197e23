/*
 * Update request for an issue that reuses the creation body's members unchanged.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

public class UpdateIssueDTO : CreateIssueDTO
{
}
