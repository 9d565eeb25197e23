/*
 * Iid is 0 and Name is 1, so an unset field holds Iid.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Users
{
    public enum UserOrganizationMembershipSortOptions
    {
        Iid,
        Name,
    }
}
