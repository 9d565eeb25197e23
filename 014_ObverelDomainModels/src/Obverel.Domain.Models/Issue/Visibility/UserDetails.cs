/*
 * A user's id, optional department, two internal-membership flags and permissions, used together
 * with the feature flags in the visibility settings.
 */
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Models.Issue.Visibility
{
    public class UserDetails
    {
        public string UserId { get; set; }
        public int? DepartmentId { get; set; }
        public bool IsInInternalDepartment { get; set; }
        public bool IsInInternalPrimaryOrganization { get; set; }
        public ApplicationUserPermissions Permissions { get; set; }
    }
}
