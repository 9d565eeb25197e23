/*
 * Checks an authentication provider filter request by giving each filterable field a rule that
 * delegates to the validator for that field's filter type. String, GUID, date, boolean and
 * referenced-entity string-ID validators are injected and can each serve several fields, while the
 * enum validator is built from a factory. All rules are registered once, when the constructor
 * runs.
 */
using System.Diagnostics.CodeAnalysis;
using FluentValidation;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Validators;

[ExcludeFromCodeCoverage]
public class AuthenticationProviderFilterValidator : AdvancedFilterValidator<AuthenticationProviderFilter>
{
    public AuthenticationProviderFilterValidator(
        IValidator<Models.Filters.FieldFilters.StringFilter> stringValidator,
        IValidator<Models.Filters.FieldFilters.GuidFilter> guidValidator,
        IValidator<Models.Filters.FieldFilters.DateFilter> dateValidator,
        IValidator<Models.Filters.FieldFilters.BooleanFilter> booleanValidator,
        IEnumFilterValidatorFactory enumValidatorFactory,
        IValidator<Models.Filters.FieldFilters.ReferencedEntityStringIdFilter> referencedEntityStringIdValidator
    )
    {
        RuleFor(t => t.Id).SetValidator(guidValidator);
        // The single injected string validator instance is shared by every text field: Name,
        // Domain, ClientId and the button name and color fields.
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.IsActive).SetValidator(booleanValidator);
        RuleFor(t => t.Domain).SetValidator(stringValidator);
        RuleFor(t => t.ButtonName).SetValidator(stringValidator);
        RuleFor(t => t.ButtonBackgroundColor).SetValidator(stringValidator);
        RuleFor(t => t.ButtonHoverBackgroundColor).SetValidator(stringValidator);
        RuleFor(t => t.ButtonBorderColor).SetValidator(stringValidator);
        RuleFor(t => t.ButtonTextColor).SetValidator(stringValidator);
        RuleFor(t => t.ClientId).SetValidator(stringValidator);
        // The factory is called once here to get a validator bound to the ProviderType enum, so it
        // is not rebuilt on each validation.
        RuleFor(t => t.ProviderType).SetValidator(enumValidatorFactory.Create<Models.AuthenticationProvider.ProviderType>());
        // CreatedBy and ModifiedBy share the referenced-entity string-ID validator, while
        // CreatedDate and ModifiedDate share the date validator.
        RuleFor(t => t.CreatedBy).SetValidator(referencedEntityStringIdValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedBy).SetValidator(referencedEntityStringIdValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
    }
}
