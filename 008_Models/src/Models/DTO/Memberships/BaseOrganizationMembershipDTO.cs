/*
 * Shared base for organization membership payloads: the target organization's IID and two
 * permission flags, which default to false when a request omits them.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Memberships;

public abstract class BaseOrganizationMembershipDTO
{
    [SwaggerSchema(Nullable = false, Description = "IID of the organization to which this membership represents.")]
    public int OrganizationIid { get; set; }

    [SwaggerSchema(Nullable = false)]
    public bool AllowIssueEditingWithEditPermissions { get; set; }

    [SwaggerSchema(Nullable = false)]
    public bool CanViewUsers { get; set; }
}
