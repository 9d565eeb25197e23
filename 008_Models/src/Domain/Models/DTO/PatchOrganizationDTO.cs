/*
 * Organization patch request with no members of its own; all its content comes from
 * PatchRequestDTO.
 */
using Obverel.ApiV2.Site.Models.DTO.Organizations.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    public class PatchOrganizationDTO : PatchRequestDTO
    {
    }
}
