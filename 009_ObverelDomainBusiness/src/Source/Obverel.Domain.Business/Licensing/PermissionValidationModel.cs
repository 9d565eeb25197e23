/*
 * Immutable input for PermissionsValidator: the computed permission flags plus two booleans that
 * switch validation rules on or off, all set once by the constructor.
 */
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Business.Licensing
{
    public class PermissionValidationModel
    {
        public PermissionValidationModel(Permission permissions, bool isAgent, bool hasSysAdminOverride)
        {
            ComputedPermissions = permissions;
            AllowAgentPermissions = isAgent;
            HasSysAdminOverride = hasSysAdminOverride;
        }

        public Permission ComputedPermissions { get; }

        public bool AllowAgentPermissions { get; }

        public bool HasSysAdminOverride { get; }
    }
}
