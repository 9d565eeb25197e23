/*
 * The single member, Iid, has value 0 and is both the default and the only name.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Users
{
    public enum UserGroupMembershipSortOptions
    {
        Iid
    }
}
