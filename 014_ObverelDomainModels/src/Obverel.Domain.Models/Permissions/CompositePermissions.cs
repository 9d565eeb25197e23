/*
 * Named bit masks built by OR-ing single permission flags into reusable groups for agents, next
 * actions, tasks and administrators. Each group is a long bit set, and later groups are composed
 * from earlier ones with OR and AND NOT. Members may refer to ones declared further down, such as
 * AllPermissions. The Flags attribute makes ToString print combined values as member names.
 */
using System;

namespace Obverel.Domain.Models.Permissions
{
    [Flags]
    public enum CompositePermissions : long
    {
        /// <summary>
        /// Agent-only bits: the five noted 32 through 512 plus three high bits.
        /// </summary>
        AgentOnlyPermissions = (long)(Permission.CanAssign | // 32
            Permission.CanBeAssignedTo | // 64
            Permission.CanRequestNextIssue | // 128
            Permission.CanSubmitForOthers | // 256
            Permission.CanAdministrate | // 512
            Permission.CanUseApi | // 576460752303423488
            Permission.CanUseQuickNotes | // 1152921504606846976
            Permission.CanDoPrivateAttachments), // 2305843009213693952

        NextActionPermissions = (long)(Permission.CanAssignNextAction | // 1024
            Permission.CanBeAssignedNextAction), // 2048

        PermissionsToRemoveFromTrueAdmin = (long)(Permission.CanAdministerUsersInOrganization | // 16
            Permission.ReadOnlyAdmin | // 4096
            Permission.CanCloseOwnIssuesOnly), // 536870912

        PermissionsNotAutomaticallyAssignedToSysAdmin = (long)(Permission.CanViewAssets | // 8192
            Permission.GetEmailOnEscalate | // 16777216
            Permission.GetEmailOnSubmit | // 33554432
            Permission.GetsAllNotes | // 67108864
            Permission.SuppressEmail), // 18014398509481984

        TaskPermissions = (long)(Permission.CanAssignTasks |
            Permission.CanBeAssignedTasks | 
            Permission.CanViewTasks | 
            Permission.CanEditTasks),

        /// <summary>
        /// Union of the three agent-related groups above.
        /// </summary>
        AgentPermissions = AgentOnlyPermissions | NextActionPermissions | TaskPermissions,

        /// <summary>
        /// AgentPermissions with the TaskPermissions bits left out.
        /// </summary>
        GrandfatheredTaskFilteredAgentPermissions = AgentOnlyPermissions | NextActionPermissions,

        /// <summary>
        /// Starts from every bit except the sign bit, then clears both exclusion groups, e.g. 16,
        /// 4096 and 8192 end up unset.
        /// </summary>
        SystemAdministratorPermissions = AllPermissions & ~PermissionsToRemoveFromTrueAdmin & ~PermissionsNotAutomaticallyAssignedToSysAdmin,

        /// <summary>
        /// long.MaxValue sets bits 0 to 62, leaving the sign bit clear.
        /// </summary>
        AllPermissions = long.MaxValue
    }
}
