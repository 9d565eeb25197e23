/*
 * Mutable permission state for one PermissionsSource, which starts with no Permission flags and an
 * empty AppliedPermissions list.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Permissions;

public class UserPermissionState
{
    public UserPermissionState(PermissionsSource user)
    {
        // The source is stored by reference, not copied.
        User = user;
        CurrentPermissions = 0;
        AppliedPermissionsWithSources = new List<AppliedPermissions>();
    }

    public PermissionsSource User { get; set; }
    public IList<AppliedPermissions> AppliedPermissionsWithSources{ get; set; }
    public Permission CurrentPermissions { get; set; }
}
