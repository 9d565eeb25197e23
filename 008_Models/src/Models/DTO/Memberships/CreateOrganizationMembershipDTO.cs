/*
 * Payload for creating a membership; only OrganizationIid is required, so both permission flags
 * may be omitted.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Memberships;

[SwaggerSchema("__Membership_Model", Required = new[] { nameof(OrganizationIid) })]
public class CreateOrganizationMembershipDTO : BaseOrganizationMembershipDTO
{
}
