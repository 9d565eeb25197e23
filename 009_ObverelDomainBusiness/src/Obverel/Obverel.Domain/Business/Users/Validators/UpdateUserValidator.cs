/*
 * Validates an UpdateUser against the stored User it would replace, using FluentValidation rules
 * registered in the constructor. PreValidate runs before any rule and copies the stored user and
 * inherited permissions from RootContextData into fields, which the rule lambdas read later, so
 * callers must supply the "ExistingUser" and "PermissionsToValidate" keys before validating. Most
 * rules fire only when a value differs from the stored user, so unchanged fields skip repository
 * and feature-flag checks. Location and department lookups search a repository and pass only on
 * exactly one matching result.
 */
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Users.Validators
{
    public class UpdateUserValidator : BaseUserValidator<UpdateUser>
    {
        /// <summary>
        /// Set per run in PreValidate; every rule lambda reads whichever value the latest
        /// PreValidate call stored on this instance.
        /// </summary>
        private User _existingUser;

        /// <summary>
        /// If the context value is not a Permission, the cast gives null and GetValueOrDefault
        /// yields the default Permission.
        /// </summary>
        private Permission _permissionsToValidate;

        /// <summary>
        /// Reading the context here, before base.PreValidate and the rules, ensures the fields are
        /// filled before any lambda dereferences _existingUser.
        /// </summary>
        protected override bool PreValidate(ValidationContext<UpdateUser> context, ValidationResult result)
        {
            _existingUser = GetExistingUser(context);
            _permissionsToValidate = GetInheritedPermissions(context).GetValueOrDefault();
            
            return base.PreValidate(context, result);
        }

        public UpdateUserValidator(
            IOrganizationRepository organizationRepository,
            IApplicationParameterInteractor applicationParameterInteractor,
            IUserRepository userRepository,
            ILocationsRepository locationsRepository,
            IDepartmentRepository departmentRepository,
            IValidator<PermissionValidationModel> permissionValidation,
            IIssueHubTabs issueHubTabs
        ) : base(organizationRepository, applicationParameterInteractor, userRepository)
        {
            // UserNumber must both exist in the user repository and equal the stored user's
            // number.
            RuleFor(u => u.UserNumber)
                .DoesExist(userRepository, "User")
                .Must((user, userNumber, context) => userNumber == _existingUser.UserNumber)
                .WithMessage("User Number can not be changed.");

            RuleFor(u => u.Id)
                .Must((user, id, context) => id == _existingUser.Id)
                .WithMessage("User ID can not be changed.");

            RuleFor(u => u.PrimaryOrganizationId)
                .MustAsync(async (id, token) => await OrganizationExists(id, organizationRepository))
                .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

            // Checked only for a positive Iid that differs from the stored one: stored 5 and
            // update 5 skips, update 7 runs both the lookup and the Locations-enabled check. A
            // stored user with no Location gives null, so any positive Iid counts as a change.
            RuleFor(u => u.LocationIid)
                .DoesExist(
                    async iid => await LocationExists(iid!.GetValueOrDefault(), locationsRepository)
                )
                .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an active Location.")
                .FeatureStateMustMeetCondition(
                    applicationParameterInteractor, 
                    state => state.IsLocationsEnabled, 
                    "Locations are enabled"
                )
                .When((updateUser, context) => 
                    updateUser.LocationIid > 0 && 
                    _existingUser.Location?.Iid != updateUser.LocationIid
                );

            // Same change test as location: stored DepartmentId 3 with update 3 skips both the
            // active-department lookup and the Departments-enabled check.
            RuleFor(u => u.DepartmentId)
                .MustAsync(async (id, token) => await DepartmentExistsInActiveState(id!.GetValueOrDefault(), departmentRepository))
                .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an active Department.")
                .FeatureStateMustMeetCondition(
                    applicationParameterInteractor,
                    state => state.IsDepartmentsEnabled,
                    "Departments are enabled"
                )
                .When((updateUser, context) => 
                    updateUser.DepartmentId > 0 && 
                    _existingUser.DepartmentId != updateUser.DepartmentId
                );

            // Runs only on a transition into active agent, such as an inactive agent being
            // activated; a user who was already an active agent never consumes a license check.
            RuleFor(u => u.IsAgent)
                .MustAsync(
                    async (createUser, isAgent, cancellationToken) =>
                    {
                        return await applicationParameterInteractor.GetRemainingAgentLicenseCount() > 0;
                    }
                )
                .WithMessage("Not enough Agent licenses to convert this user to an active Agent.")
                .When((updateUser, context) =>
                {
                    var existingUser = _existingUser;

                    return IsActiveAgent(updateUser) && !IsActiveAgent(existingUser);
                });

            // The requested tab must be one of the active tab ids returned for this user's Id;
            // null or unchanged tabs are not checked.
            RuleFor(u => u.IssueHubTab)
                .MustAsync(
                    async (createdUser, issueHubTab, CancellationToken) =>
                    {
                        return (await issueHubTabs.GetActiveTabIds(createdUser.Id)).Any(t => createdUser.IssueHubTab == t);
                    }
                )
                .WithMessage("User can not be assigned Issue Hub View {PropertyValue}")
                .When((user, context) => user.IssueHubTab != null && user.IssueHubTab != _existingUser.IssueHubTab);

            // Combines the inherited permissions from the context with the agent and sysadmin
            // flags from the update, so the injected validator judges the resulting permission
            // set.
            RuleFor(u => new PermissionValidationModel(_permissionsToValidate, u.IsAgent, u.IsSysAdmin))
                .SetValidator(permissionValidation);

            // Format is checked only for a changed, non-empty address, so clearing the email
            // passes.
            RuleFor(u => u.Email)
                .EmailAddress()
                .When(user => user.Email != _existingUser.Email && !user.Email.IsNullOrEmpty());

            // Sms goes through the same email-address rule under the same changed-and-non-empty
            // condition.
            RuleFor(u => u.Sms)
                .EmailAddress()
                .When(user => user.Sms != _existingUser.Sms && !user.Sms.IsNullOrEmpty());
        }

        /// <summary>
        /// RootContextData's indexer throws if the key is absent; a present value of another type
        /// becomes null.
        /// </summary>
        private static User? GetExistingUser(ValidationContext<UpdateUser> context) =>
            context.RootContextData["ExistingUser"] as User;

        private static Permission? GetInheritedPermissions(ValidationContext<UpdateUser> context) =>
            context.RootContextData["PermissionsToValidate"] as Permission?;

        /// <summary>
        /// Both flags are required, so an inactive agent does not count.
        /// </summary>
        private static bool IsActiveAgent(BaseUser user) =>
            user.IsAgent && user.IsActive;

        private static async Task<bool> DepartmentExistsInActiveState(
            int departmentId,
            IDepartmentRepository departmentRepository
        )
        {
            // Searches for the id restricted to active departments, so an inactive department
            // returns no items.
            var departments = await departmentRepository.Search(
                new DepartmentFilter
                {
                    Id = departmentId,
                    IsActive = true
                }
            );

            // Zero results or more than one both fail, and the single item must carry the
            // requested id.
            return departments.TotalItems == 1 && departments.Items.Any(d => d.Id == departmentId);
        }

        private static async Task<bool> LocationExists(int iid, ILocationsRepository locationsRepository)
        {
            // Searches by Iid alone; no active filter is set here.
            var locations = await locationsRepository.Search(
                new()
                {
                    Iid = iid
                }
            );

            return locations.TotalItems == 1 && locations.Items.Any(l => l.Iid == iid);
        }

        /// <summary>
        /// Any non-null organization from the lookup counts as existing.
        /// </summary>
        private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository) =>
            await organizationRepository.GetOrganizationAsync(organizationId) != null;
    }
}
