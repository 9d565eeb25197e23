/*
 * Validates a user search filter by handing each filterable user field to the injected validator
 * for that field's filter kind: string, int, bool, guid, date, referenced entity, or user-defined
 * field. All rules are registered once in the constructor, and the base FilterValidator for
 * UserFilter and UserSortOptions supplies anything beyond them. The same injected validator
 * instance is reused for every field of its kind.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Users.Validators
{
    public class UserFilterValidator : FilterValidator<UserFilter, UserSortOptions>
    {
        /// <summary>
        /// Each parameter is the validator for one filter shape. A new filterable field on
        /// UserFilter needs a matching RuleFor here, or it is not checked.
        /// </summary>
        public UserFilterValidator
        (
            IValidator<IUserUdfFilter> udfValidator,

            // string validators
            IValidator<StringFilter> stringValidator,

            // integer validators
            IValidator<IntFilter> intValidator,

            // bool validators
            IValidator<BooleanFilter> booleanValidator,

            // guid validators
            IValidator<GuidFilter> guidValidator,

            // date validators
            IValidator<DateFilter> dateValidator,

            // referenced entity validators
            IValidator<ReferencedEntityIntIdFilter> ReferencedEntityIntIdFilterValidator,
            IValidator<ReferencedEntityStringIdFilter> referencedIntStringEntityFilterValidator
        )
        {
            
            // In FluentValidation, SetValidator skips a property whose value is null, so an unset
            // field filter passes.
            RuleFor(u => u.UserId).SetValidator(stringValidator);
            // PrimaryOrganization is checked as an int-id entity reference, while
            // PrimaryOrganizationId is checked separately as a plain int filter.
            RuleFor(u => u.PrimaryOrganization).SetValidator(ReferencedEntityIntIdFilterValidator);
            RuleFor(u => u.DisplayName).SetValidator(stringValidator);
            RuleFor(u => u.UserIdOrDisplayName).SetValidator(stringValidator);
            RuleFor(u => u.RecordType).SetValidator(stringValidator);
            RuleFor(u => u.FirstName).SetValidator(stringValidator);
            RuleFor(u => u.LastName).SetValidator(stringValidator);
            RuleFor(u => u.AddressOne).SetValidator(stringValidator);
            RuleFor(u => u.AddressTwo).SetValidator(stringValidator);
            RuleFor(u => u.City).SetValidator(stringValidator);
            RuleFor(u => u.State).SetValidator(stringValidator);
            RuleFor(u => u.Zip).SetValidator(stringValidator);
            RuleFor(u => u.PhoneNumber).SetValidator(stringValidator);
            RuleFor(u => u.Email).SetValidator(stringValidator);
            RuleFor(u => u.Sms).SetValidator(stringValidator);
            RuleFor(u => u.Country).SetValidator(stringValidator);
            RuleFor(u => u.AuthenticationSource).SetValidator(stringValidator);
            RuleFor(u => u.AuthenticationUserId).SetValidator(stringValidator);
            RuleFor(u => u.CreatedBy).SetValidator(stringValidator);
            RuleFor(u => u.RedirectAsText).SetValidator(stringValidator);
            RuleFor(u => u.PrimaryOrganizationId).SetValidator(intValidator);
            RuleFor(u => u.UserNumber).SetValidator(intValidator);
            RuleFor(u => u.AuthenticationType).SetValidator(intValidator);
            RuleFor(u => u.DepartmentId).SetValidator(intValidator);
            // Location takes the string-id referenced-entity validator, unlike PrimaryOrganization
            // and DefaultAsset, which use the int-id one.
            RuleFor(u => u.Location).SetValidator(referencedIntStringEntityFilterValidator);
            RuleFor(u => u.TimeZone).SetValidator(intValidator);
            RuleFor(u => u.HomePageId).SetValidator(intValidator);
            RuleFor(u => u.LoginAttempts).SetValidator(intValidator);
            // Flag fields share one boolean filter validator.
            RuleFor(u => u.IsAgent).SetValidator(booleanValidator);
            RuleFor(u => u.ShouldHonorDaylightSavingTime).SetValidator(booleanValidator);
            RuleFor(u => u.IsActive).SetValidator(booleanValidator);
            RuleFor(u => u.CanLogin).SetValidator(booleanValidator);
            RuleFor(u => u.IsSysAdmin).SetValidator(booleanValidator);
            RuleFor(u => u.IsSystemUser).SetValidator(booleanValidator);
            // IssueHubTab is the only field here validated as a guid filter.
            RuleFor(u => u.IssueHubTab).SetValidator(guidValidator);
            RuleFor(u => u.CreatedDate).SetValidator(dateValidator);
            RuleFor(u => u.LastLogin).SetValidator(dateValidator);
            // RuleForEach runs udfValidator on every element of Udfs, so a failure reports the
            // index of the user-defined field filter that failed.
            RuleForEach(u => u.Udfs).SetValidator(udfValidator);
            RuleFor(t => t.DefaultAsset).SetValidator(ReferencedEntityIntIdFilterValidator);
        }
    }
}
