/*
 * Names one organization to remove by IID; it leaves out the base class's permission flags, and
 * the required modifier forces the IID to be set.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Memberships;

[SwaggerSchema("__Membership_Model", Required = new[] { nameof(OrganizationIid) })]
public class RemoveOrganizationMembershipDTO
{
    [SwaggerSchema(Nullable = false, Description = "IID of the organization to remove from memberships.")]
    public required int OrganizationIid { get; set; }
}
