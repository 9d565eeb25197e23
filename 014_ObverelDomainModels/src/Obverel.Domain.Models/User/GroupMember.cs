namespace Obverel.Domain.Models.User;

/// <summary>
/// A group that a user belongs to.
/// </summary>
public class GroupMember
{
    public int GroupMemberID { get; set; }
    /// <summary>
    /// GroupID is the group's text id and GroupIid its number.
    /// </summary>
    public string GroupID { get; set; }
    public string GroupName { get; set; }
    public int GroupIid { get; set; }
    public bool IsActive { get; set; }
}
