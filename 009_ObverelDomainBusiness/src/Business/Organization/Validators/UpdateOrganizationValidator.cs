/*
 * Checks an UpdateOrganization request before it is applied, adding rules on top of
 * BaseOrganizationValidator. The constructor registers rules requiring that the Id matches a
 * stored organization, that no other organization holds the Name, that a positive
 * ContactUserNumber names an existing user who belongs to the organization, and that a changed,
 * non-empty Email is well formed. Before the rules run, PreValidate copies the stored organization
 * from the context data into a field, and the Email rule compares against it, so callers must
 * supply it under the "ExistingOrganization" key.
 */
using FluentValidation;
using FluentValidation.Validators;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Organizations.Validators
{
    public class UpdateOrganizationValidator : BaseOrganizationValidator<UpdateOrganization>
    {
        private readonly IUserRepository _userRepository;
        /// <summary>
        /// Set by PreValidate on each run and read only by the Email rule's condition.
        /// </summary>
        private Models.Organization.ExistingOrganization _existingOrganization;

        protected override bool PreValidate(ValidationContext<UpdateOrganization> context, FluentValidation.Results.ValidationResult result)
        {
            // The entry must hold an ExistingOrganization, because the Email condition reads its
            // Email whenever the request's Email is non-empty.
            _existingOrganization = context.RootContextData["ExistingOrganization"] as Models.Organization.ExistingOrganization;
            return base.PreValidate(context, result);
        }

        public UpdateOrganizationValidator(IValidator<UserDefinedFieldValue> udfValidator
            , IOrganizationRepository organizationRepository
            , IUserRepository userRepository) : base(udfValidator)
        {
            _userRepository = userRepository;

            RuleFor(o => o.Id)
                .MustAsync(async (id, token) => await OrganizationExists(id, organizationRepository))
                .WithErrorCode(ValidatorErrorCodes.DoesNotExist)
                .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

            // The Organization Repository must not return multiple organizations
            // The Organization in the repository must have the same id as the organization being updated
            RuleFor(o => o.Name)
                .IsUnique(async (org, name) =>
                {
                    var repositoryResult = await organizationRepository.GetPaged(new OrganizationFilter
                    {
                        Name = new StringFilter
                        {
                            Type = StringMatchType.Exact,
                            Values = new List<string> { name }
                        }
                    });
                    // Passes when no organization has the name, or exactly one does and it is this
                    // one. For example, updating organization 5 to a name held by organization 7
                    // returns one item with Id 7, so the rule fails.
                    return repositoryResult.TotalItems == 0 ||
                           repositoryResult.TotalItems == 1 &&
                           repositoryResult.Items.All(i => i.Id == org.Id);
                })
                .WithErrorCode(ValidatorErrorCodes.IsNotUnique);

            RuleFor(o => o.ContactUserNumber)
                .DoesExist(userRepository, "User")
                .WithErrorCode(ValidatorErrorCodes.DoesNotExist)
                .MustAsync(BeAMemberOfTheOrganization)
                .WithErrorCode(ValidatorErrorCodes.IsNotMemberOf)
                .WithMessage("Contact User Number ({PropertyValue}) is not a member of the Organization.")
                .When(o => o.ContactUserNumber > 0);

            RuleFor(o => o.Email)
                .EmailAddress(EmailValidationMode.AspNetCoreCompatible)
                .Unless(o => o.Email.IsNullOrEmpty() || o.Email == _existingOrganization.Email);
        }

        private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
        {
            var result = await organizationRepository.GetOrganizationAsync(organizationId);
            return result != null;
        }

        private async Task<bool> BeAMemberOfTheOrganization(UpdateOrganization updateOrganization, int? contactUserNumber, System.Threading.CancellationToken cancellationToken)
        {
            // Null is accepted, though the When condition above already keeps null from reaching
            // here.
            if (!contactUserNumber.HasValue)
            {
                return true;
            }

            var organizationsOfUser = await _userRepository.GetOrganizationMemberships(contactUserNumber.Value);

            // Passes only if one of the user's memberships carries this organization's Id.
            return organizationsOfUser.Any(m => m.Id == updateOrganization.Id);
        }
    }
}
