/*
 * Organization membership as returned: the base fields plus a read-only IsPrimary flag, with all
 * four properties required in the schema.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Memberships;

[SwaggerSchema("__Membership_Model", Required = new[] { nameof(OrganizationIid), nameof(AllowIssueEditingWithEditPermissions), nameof(CanViewUsers), nameof(IsPrimary) })]
public class OrganizationMembershipDTO : BaseOrganizationMembershipDTO
{
    [SwaggerSchema(ReadOnly = true, Nullable = false)]
    public bool IsPrimary { get; set; }
}
