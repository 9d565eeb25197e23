/*
 * Holds the user fields and Permission flags that ApplicationUserPermissions and
 * UserPermissionState take as input.
 */
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.Permissions;

public class PermissionsSource
{
    private bool _isSysAdmin;

    public string UserId { get; set; }
    public string SourceId { get; set; }
    public bool IsActive { get; set; }
    /// <summary>
    /// The setter stores the raw value, but the getter returns true only for agents, so setting
    /// true on a user whose UserTypeId is not Agent reads back false.
    /// </summary>
    public bool IsSysAdmin { get=> GetIsSysAdmin(); set=> _isSysAdmin=value; }
    public bool CanLogin { get; set; }
    public bool IsSystemUser { get; set; }
    public UserType UserTypeId { get; set; }
    public bool PermissionsInheritedFromGroup { get; set; }
    public Permission Permissions { get; set; }

    private bool GetIsSysAdmin() => _isSysAdmin && UserTypeId == UserType.Agent;
}
