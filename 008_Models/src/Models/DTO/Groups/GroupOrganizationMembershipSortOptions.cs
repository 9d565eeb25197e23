/*
 * Two members, with Iid as 0 and Name as 1, and Iid is the default.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Groups
{
    public enum GroupOrganizationMembershipSortOptions
    {
        Iid,
        Name,
    }
}
