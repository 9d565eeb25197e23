/*
 * Names a group membership by the group's IID alone, which the schema requires and marks
 * non-nullable.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Memberships;

[SwaggerSchema("__Membership_Model", Required = new[] { nameof(GroupIid) })]
public class GroupMembershipDTO
{
    [SwaggerSchema(Nullable = false, Description = "IID of the group to which this membership represents")]
    public int GroupIid { get; set; }
}
