/*
 * Describes the acting user: an id, internal-organization membership and effective permissions.
 */
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Models.Visibility
{
    public class ContextUser
    {
        public string UserId { get; set; }
        public bool IsInInternalOrganization { get; set; }
        public ApplicationUserPermissions EffectivePermissions { get; set; }
    }
}
