/*
 * Validates a new group before it is added, declaring every FluentValidation rule in the
 * constructor from the injected repositories, feature-state interactor and permission validator.
 * Text fields are length-checked against an HTML encoder. Organization and department IDs are
 * looked up asynchronously, and permissions go to a separate validator. The group ID must not be
 * admin, must be short and limited in characters, and must be unused by users and groups. The
 * private static helpers supply the predicates and lookups the rules call.
 */
using FluentValidation;
using FluentValidation.Validators;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;

using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Groups.Validators
{
    public class GroupValidator : AbstractValidator<AddGroup>
    {
        public GroupValidator(IOrganizationRepository organizationRepository,
            IDepartmentRepository departmentRepository,
            IUserRepository userRepository,
            IGroupRepository groupRepository,
            IApplicationParameterInteractor applicationParameterInteractor,
            IValidator<PermissionValidationModel> permissionValidation)
        {
            RuleFor(u => u.DisplayName).NotEmpty().MaximumLengthWhenEncoded(50, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets);

            //Org Rules:
            RuleFor(u => u.PrimaryOrganizationId).MustAsync(async (id, token) =>
            {
                return await OrganizationExists(id, organizationRepository);
            }).WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

            //Department Rules:
            RuleFor(u => u.DepartmentId).MustExistOnlyWhenFeatureStateMeetsCondition<AddGroup, int?>(applicationParameterInteractor, (feature) => { return feature.IsDepartmentsEnabled; }, "Departments are enabled", departmentRepository, (async (id) => { return await DepartmentExistsInActiveState(id.GetValueOrDefault(), departmentRepository); }))
                .When(s => s.DepartmentId.HasValue);

            //Permission Rules
            RuleFor(u => new PermissionValidationModel(u.Permissions, u.IsAgentOnly, false)).SetValidator(permissionValidation);


            //Common validation rules

            //Group Rules:
            RuleFor(u => u.Id).Must(CanNotBeAdmin).WithMessage("Can not create group with ID of Admin.")
                .MaximumLength(50)
                .MustNotContainMatches(new Regex(@"[^\w\-\.\(\)\@]"))
                .DoesNotExist(userRepository, "Group or User")
                .DoesNotExist(groupRepository, "Group or User")
                .When(u => HasValue(u.Id));

            //Email Rules:
            RuleFor(u => u.Email).EmailAddress(EmailValidationMode.AspNetCoreCompatible).MaximumLengthWhenEncoded(100, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe)
                .When(g => !g.Email.IsNullOrEmpty());


            // SMS Rules
            RuleFor(u => u.Sms).EmailAddress(EmailValidationMode.AspNetCoreCompatible).MaximumLengthWhenEncoded(100, LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBracketsAndDoubleApostrophe)
                .When(g => !g.Sms.IsNullOrEmpty());

            //License rules
            RuleFor(u => u.IsAgentOnly).Must(s => s).WhenFeatureStateMeetsCondition(applicationParameterInteractor, (feature) => { return feature.IsProductivityMode; })
                .WithMessage("Group must be Agent when using a Productivity License.");
        }

       

        //validation methods
        private static bool HasValue(string someString)
        {
            return !string.IsNullOrWhiteSpace(someString);
        }

        /// <summary>
        /// Trims and lowercases before comparing, so " Admin " is also rejected.
        /// </summary>
        private static bool CanNotBeAdmin(string userId)
        {
            return userId.Trim().ToLower() != "admin";
        }

        private static async Task<bool> DepartmentExistsInActiveState(int departmentId, IDepartmentRepository departmentRepository)
        {
            // The search filters on both ID and active state, so an inactive department yields no
            // match.
            var assets = await departmentRepository.Search(new DepartmentFilter { Id = departmentId, IsActive = true, });

            // Requires exactly one hit whose ID matches, not just a non-empty result.
            return assets.TotalItems == 1 && assets.Items.Any(d => d.Id == departmentId);
        }

        private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
        {
            var organization = await organizationRepository.GetOrganizationAsync(organizationId);
            // A null from the repository means the organization does not exist.
            if (organization == null)
            {
                return false;
            }

            return true;
        }
    }
}
