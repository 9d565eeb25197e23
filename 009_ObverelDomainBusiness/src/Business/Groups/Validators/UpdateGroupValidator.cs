/*
 * Validates an UpdateGroup request with FluentValidation rules that check encoded field lengths,
 * license-dependent agent-only rules, group ID format and uniqueness, and the existence of the
 * referenced organization and active department through repositories. Permission checks are handed
 * to an injected validator. PreValidate runs before the rules and stores the current group from
 * the root context data under "ExistingGroup", so callers must put it there. The email and SMS
 * format rules compare against that stored group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.User;
using Group = Obverel.Domain.Models.Group.Group;

namespace Obverel.Domain.Business.Groups.Validators
{
    public class UpdateGroupValidator : AbstractValidator<UpdateGroup>
    {
        /// <summary>
        /// Set on every validation run by PreValidate and read by the Email and Sms conditions.
        /// </summary>
        private Group _existingGroup;

        protected override bool PreValidate(ValidationContext<UpdateGroup> context, ValidationResult result)
        {
            _existingGroup = context.RootContextData["ExistingGroup"] as Group;
            return base.PreValidate(context, result);
        }

        public UpdateGroupValidator(IOrganizationRepository organizationRepository, IDepartmentRepository departmentRepository, IUserRepository userRepository,IApplicationParameterInteractor applicationParameterInteractor, IValidator<PermissionValidationModel> permissionValidation)
        {
            RuleFor(u => u.DisplayName).NotEmpty().MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets);

            RuleFor(u => u.PrimaryOrganizationId).MustAsync(async (id, token) => await OrganizationExists(id, organizationRepository))
                .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

            RuleFor(u => u.Email).MaximumLengthWhenEncoded(100, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);
            // The format check runs only when the address changed and is non-empty, so an
            // unchanged stored value is not re-checked. Sms below follows the same pattern, also
            // using an email-address check.
            RuleFor(u => u.Email).EmailAddress().When(g => g.Email != _existingGroup.Email && !g.Email.IsNullOrEmpty()); 
            RuleFor(u => u.Sms).MaximumLengthWhenEncoded(100, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe);
            RuleFor(u => u.Sms).EmailAddress().When(g => g.Sms != _existingGroup.Sms && !g.Sms.IsNullOrEmpty());

            // Under a productivity license, IsAgentOnly must be true.
            RuleFor(u => u.IsAgentOnly).Must(s => s)
                .WhenFeatureStateMeetsCondition(applicationParameterInteractor, feature => feature.IsProductivityMode)
                .WithMessage("Group must be Agent when using a Productivity License.");

            // Counts users who are not agents and belong to this GroupNumber; the rule passes only
            // when that count is zero, and it only runs when the group is being made agent-only.
            RuleFor(u => u.IsAgentOnly).MustAsync(async (g, isAgentOnly, token) =>
                {
                    var endUsers = await userRepository.GetPaged(new UserFilter { IsAgent = new BooleanFilter { Type = BooleanMatchType.IsFalse }, GroupMembership = new IntFilter { Type = IntMatchType.Equal, Values = new List<int> {g.GroupNumber} } });
                    return endUsers.TotalItems == 0;
                })
                .When(g => g.IsAgentOnly)
                .WithMessage("Can not make group agent only when there are end user group members");

            // The whole chain is skipped for a blank Id. Otherwise " Admin " fails after trimming
            // and lowercasing, any character other than word characters, '-', '.', '(', ')' or '@'
            // is rejected, and the Id must not already exist in the user repository.
            RuleFor(u => u.Id).Must(CanNotBeAdmin).WithMessage("Can not update group with ID of Admin.")
                .MaximumLength(50)
                .MustNotContainMatches(new Regex(@"[^\w\-\.\(\)\@]"))
                .DoesNotExist(userRepository, "Group")
                .When(u => HasValue(u.Id));

            // Only applies when DepartmentId is set: departments must be enabled, and the
            // department must be active.
            RuleFor(u => u.DepartmentId).FeatureStateMustMeetCondition(applicationParameterInteractor, feature => feature.IsDepartmentsEnabled, "Departments are enabled")
                .MustAsync(async (id, token) => await DepartmentExistsInActiveState(id.GetValueOrDefault(), departmentRepository))
                .When(s => s.DepartmentId.HasValue);

            RuleFor(u => new PermissionValidationModel(u.Permissions, u.IsAgentOnly, false)).SetValidator(permissionValidation);
        }

        private static bool HasValue(string someString)
        {
            return !string.IsNullOrWhiteSpace(someString);
        }

        private static bool CanNotBeAdmin(string userId)
        {
            return userId.Trim().ToLower() != "admin";
        }

        /// <summary>
        /// Passes only when the active-department search returns exactly one item and that item has
        /// the requested Id.
        /// </summary>
        private static async Task<bool> DepartmentExistsInActiveState(int departmentId, IDepartmentRepository departmentRepository)
        {
            var result = await departmentRepository.Search(new DepartmentFilter {Id = departmentId, IsActive = true});
            return result.TotalItems == 1 && result.Items.Any(d => d.Id == departmentId);
        }

        private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
        {
            var organization = await organizationRepository.GetOrganizationAsync(organizationId);
            // A null result from the repository means the organization does not exist.
            return organization != null;
        }

    }
}
