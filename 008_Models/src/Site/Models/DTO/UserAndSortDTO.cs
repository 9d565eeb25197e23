/*
 * Closes the generic paging and sorting base over the sort options for users, for organization
 * memberships and for group memberships.
 */
using Obverel.ApiV2.Site.Models.DTO.Users.Enums;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Users
{
    /// <summary>
    /// UserFilterDTO derives from this type, so user filters carry the same paging and sort fields.
    /// </summary>
    [SwaggerSchema("__PageAndSort")]
    public class UserPageAndSortDTO : PagedFilterBaseDTO<UserSortOptionsDTO>
    {
    }
    [SwaggerSchema("__PageAndSort")]
    public class UserOrganizationMembershipPageAndSortDTO : PagedFilterBaseDTO<UserOrganizationMembershipSortOptions>
    {
    }

    [SwaggerSchema("__PageAndSort")]
    public class UserGroupMembershipPageAndSortDTO : PagedFilterBaseDTO<UserGroupMembershipSortOptions>
    {
    }
}
