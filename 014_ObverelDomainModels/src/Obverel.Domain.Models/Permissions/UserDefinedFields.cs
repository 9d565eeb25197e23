/*
 * Two flags that ApplicationUserPermissions copies into its organization and user field
 * permissions; both start false.
 */
namespace Obverel.Domain.Models.Permissions;

public class UserDefinedFields
{
    public UserDefinedFields()
    {
        UseOrgUDefDrop = false;
        UseUsersUDefDrop = false;
    }

    public bool UseOrgUDefDrop { get; set; }
    public bool UseUsersUDefDrop { get; set; }
}
