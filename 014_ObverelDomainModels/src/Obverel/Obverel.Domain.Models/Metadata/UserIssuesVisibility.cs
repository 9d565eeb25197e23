/*
 * Bundles a user Iid with the user's group memberships and visibility permission flags.
 */
namespace Obverel.Domain.Models.Metadata;

public class UsersIssueVisibility
{
    public int UserIid { get; set; }
    public IEnumerable<int> GroupMemberships { get; set; }
    public VisibilityPermissions Visibility { get; set; }
}
