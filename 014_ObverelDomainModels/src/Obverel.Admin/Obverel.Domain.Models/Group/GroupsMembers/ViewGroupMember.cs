/*
 * Link between a group and a user, with its own id and a ModifiedBy string.
 */
namespace Obverel.Domain.Models.Group.GroupsMembers;

public class ViewGroupMember
{
    public int GroupMemberIid { get; set; }
    public int GroupIid { get; set; }
    public int UserIid { get; set; }
    public string? ModifiedBy { get; set; }
}
