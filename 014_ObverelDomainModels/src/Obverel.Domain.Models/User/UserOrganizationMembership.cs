namespace Obverel.Domain.Models.User;

/// <summary>
/// A user (by user number) as a member of an organization.
/// </summary>
public class UserOrganizationMembership
{
    /// <summary>
    /// Iid is the user number, not the string user id.
    /// </summary>
    public int Iid { get; set; }
    public bool CanViewUsers { get; set; }
    public bool AllowIssueEditingWithEditPermissions { get; set; }
}
