/*
 * Validates a computed permission set with FluentValidation. It checks that flags which depend on
 * each other appear together and that mutually exclusive flags do not. Some rules apply only when
 * their When condition holds, such as for non-agent users or under the sysadmin override. Two
 * rules query the application feature state on each evaluation, so those checks are asynchronous.
 */
using FluentValidation;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Models.Permissions;

namespace Obverel.Domain.Business.Licensing
{
    public class PermissionsValidator : AbstractValidator<PermissionValidationModel>
    {
        public PermissionsValidator(IApplicationParameterInteractor applicationParameterInteractor)
        {
            // For non-agents, no bit of AllStandardStaffPermissions may be set, and
            // ConfigurationMaintain_UsersAndGroups and
            // UserMaintain_OtherUsersAccessDetailsInOwnOrganization are also refused unless the
            // next-action grandfather clause feature is enabled.
            RuleFor(u => u.ComputedPermissions)
                .MustAsync(async (group, permissions, cancellationToken) =>
                {
                    var applicationFeatures = await applicationParameterInteractor.GetApplicationFeatureState();

                    return (permissions & (Permission.AllStandardStaffPermissions)) == 0
                        && (applicationFeatures.IsNextActionGrandfatherClauseEnabled || (permissions & (Permission.ConfigurationMaintain_UsersAndGroups | Permission.UserMaintain_OtherUsersAccessDetailsInOwnOrganization)) == 0);
                })
                .When(u => !u.AllowAgentPermissions)
                .WithMessage("Agent permissions are restricted to Agents.");

            // If any of the four listed flags is present, ExcludeFromStandardReports must be
            // present too; with none of them, the rule is skipped.
            RuleFor(u => u.ComputedPermissions)
                .Must(u => u.HasFlag(Permission.ExcludeFromStandardReports))
                .When(u => u.ComputedPermissions.HasFlag(Permission.ConfigurationMaintain_SharedParameters) || u.ComputedPermissions.HasFlag(Permission.ConfigurationMaintain_UsersAndGroups) || u.ComputedPermissions.HasFlag(Permission.UserMaintain_OwnAccessDetails) || u.ComputedPermissions.HasFlag(Permission.UserMaintain_OtherUsersAccessDetailsInOwnOrganization))
                .WithMessage("Must have permission to view assignment information in order to be assigned or to assign issues or next action");

            // IssuesRequestNextIssue needs UserMaintain_OwnAccessDetails, unless the sysadmin
            // override is set, which satisfies the rule on its own.
            RuleFor(u => u.ComputedPermissions)
                .Must((u, p) => p.HasFlag(Permission.UserMaintain_OwnAccessDetails) || u.HasSysAdminOverride)
                .When(u => u.ComputedPermissions.HasFlag(Permission.IssuesRequestNextIssue))
                .WithMessage("Must have permission to be assigned Issues in order to request next unassigned issues");

            RuleFor(u => u.ComputedPermissions)
                .Must(u => u.HasFlag(Permission.IssueEdit_CloseOwnIssues))
                .When(u => u.ComputedPermissions.HasFlag(Permission.IssuesCloseOnlyOwnIssues))
                .WithMessage("Must have permission to close Issues in order to be restricted to closing only own issues");

            // Passes when at most one of the three admin flags is set, and passes with none set;
            // any pair fails, e.g. Administration_ReadOnly with
            // Administration_Maintain_UsersInOwnOrganization.
            RuleFor(u => u.ComputedPermissions)
                .Must(p =>
                {
                    var canAdmin = p.HasFlag(Permission.Administration_Unrestricted_MaintainAll);
                    var canAdminReadOnly = p.HasFlag(Permission.Administration_ReadOnly);
                    var canAdminUsersInOwnOrg = p.HasFlag(Permission.Administration_Maintain_UsersInOwnOrganization);

                    // Only one of these three can be set
                    var validPermissions = !(canAdmin && canAdminReadOnly) && !(canAdminReadOnly && canAdminUsersInOwnOrg) && !(canAdminUsersInOwnOrg && canAdmin);
                    return validPermissions;
                })
                .WithMessage("The following permissions are mutually exclusive: Can Administrate, Read-only Administration, or Can maintain Users in their Organization");

            // UserMaintain_ChangeOwnPassword is allowed only while both outgoing email and
            // self-service password reset are enabled in the feature state.
            RuleFor(u => u.ComputedPermissions)
                .MustAsync(async (group, permissions, cancellationToken) =>
                {
                    var applicationFeatures = await applicationParameterInteractor.GetApplicationFeatureState();

                    return applicationFeatures.IsOutgoingEmailEnabled
                        && applicationFeatures.IsSelfServicePasswordResetEnabled;
                })
                .When(u => u.ComputedPermissions.HasFlag(Permission.UserMaintain_ChangeOwnPassword))
                .WithMessage("Permission to change own password requires both Outgoing Email and Self Service Password Reset to be enabled");

            // With the sysadmin override, none of the four checked flags may be present; any one
            // of them alone fails the rule.
            RuleFor(u => u.ComputedPermissions)
                .Must(u => !u.HasFlag(Permission.Administration_Maintain_UsersInOwnOrganization)
                    && !u.HasFlag(Permission.Administration_Unrestricted_MaintainAll)
                    && !u.HasFlag(Permission.ReadAccessToAssets)
                    && !u.HasFlag(Permission.IssuesCloseOnlyOwnIssues))
                .When(u => u.HasSysAdminOverride)
                .WithMessage("System Administrators can not have the following permissions: Can Request Next Issue, Can Administrate Users in same Organization, Read-only access to Assets, Read-only access to administrative functions, and Can close only own Issues");

            // HasFlag with a combined value is true only when both bits are set, so either flag
            // alone passes and only the pair fails.
            RuleFor(u => u.ComputedPermissions)
                .Must(u => !u.HasFlag(Permission.ReadAccessToAssets | Permission.Administration_Maintain_Assets))
                .WithMessage("The following permissions are mutually exclusive: Read-only Access to Assets or Can Maintain Assets");
        }
    }
}
