namespace Obverel.Domain.Models.User;

/// <summary>
/// A user (by user number) as a member of a group (by group number).
/// </summary>
public class GroupMembership
{
    public int UserNumber { get; set; }
    public int GroupNumber { get; set; }
}
