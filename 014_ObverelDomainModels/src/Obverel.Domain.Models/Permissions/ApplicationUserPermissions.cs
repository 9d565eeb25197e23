/*
 * Builds a user's permission view from PermissionsSource, UserDefinedFields and a list of
 * GrantedPermissions. The admin flags, the name map and the combined Permission are recomputed
 * from that list on every access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.Permissions;

public class ApplicationUserPermissions
{
    /// <summary>
    /// Leaves UserID null and the other fields at their defaults, so every derived value comes from
    /// an empty list.
    /// </summary>
    public ApplicationUserPermissions()
    {
        GrantedPermissions = new List<GrantedPermissions>();
    }
    public ApplicationUserPermissions(PermissionsSource user, UserDefinedFields userDefinedFields,
        IEnumerable<GrantedPermissions> grantedPermissions)
    {
        UserID = user.UserId;
        IsActive = user.IsActive;
        CanLogin = user.CanLogin;
        UserType = user.UserTypeId;
        CanUseOrganizationUserDefinedFields = userDefinedFields.UseOrgUDefDrop;
        CanUseUserUserDefinedFields = userDefinedFields.UseUsersUDefDrop;
        GrantedPermissions = grantedPermissions;
    }

    public virtual string UserID { get; }
    public virtual bool IsActive { get; }
    public virtual bool CanLogin { get; }
    public virtual bool IsSystemAdministrator => IsSystemAdministratorEnabled();
    public virtual bool IsTrueAdmin => GetIsTrueAdmin();
    public virtual bool CanUseOrganizationUserDefinedFields { get; }
    public virtual bool CanUseUserUserDefinedFields { get; }
    public virtual UserType UserType { get; }
    public virtual IDictionary<string, bool> CalculatedUserPermissions => GetCalculatedPermissions();
    public virtual IEnumerable<GrantedPermissions> GrantedPermissions { get; }
    public virtual Permission Permissions => GetPermissions();


    private bool IsSystemAdministratorEnabled()
    {
        // Matches the name case-insensitively and counts only granted entries.
        return GrantedPermissions.Any(p => p.IsPermissionGranted && p.PermissionName.Equals("IsSysAdmin", StringComparison.InvariantCultureIgnoreCase));
    }

    private bool GetIsTrueAdmin()
    {
        return GrantedPermissions.Any(p => p.IsPermissionGranted && p.PermissionName.Equals("IsTrueAdmin", StringComparison.InvariantCultureIgnoreCase));
    }
    private IDictionary<string, bool> GetCalculatedPermissions()
    {
        // Groups by case-sensitive name, and a name maps to true if any of its entries is granted;
        // for example, Edit false and Edit true give Edit = true.
        return GrantedPermissions.GroupBy(p => p.PermissionName).ToDictionary(g => g.Key, g => g.Any(p => p.IsPermissionGranted));
    }

    private Permission GetPermissions()
    {
        // DefaultIfEmpty yields a zero Permission when nothing is granted, so Aggregate returns no
        // flags instead of throwing. Granted flags 1 and 4 combine to 5.
        return GrantedPermissions.
               Where(p => p.IsPermissionGranted).
               Select(p => p.Permission).
               DefaultIfEmpty()
               .Aggregate((current, item) => current | item);
    }

    public bool HasPermission(Permission permission)
    {
        // Returns true only when every bit of the argument is set, so a zero argument always gives
        // true.
        return Permissions.HasFlag(permission);
    }

}
