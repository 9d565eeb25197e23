/*
 * A named permission entry from one source, with its granted state and its Permission flags.
 */
namespace Obverel.Domain.Models.Permissions;

public class GrantedPermissions
{

    public GrantedPermissions()
    {
        // SourceType starts empty rather than null, and Permission starts with no flags.
        SourceType = string.Empty;
        Permission = 0;
    }

    public string SourceId { get; set; }
    public string SourceType { get; set; }
    public bool IsSourceAgent { get; set; }
    public string PermissionName { get; set; }
    public bool IsPermissionGranted { get; set; }
    public Permission Permission { get; set; }
}
