/*
 * Validates each field filter of a Microsoft application filter by handing it to the injected
 * validator for its kind: string, Guid, date or referenced user. The auth-method filter uses a
 * validator that the enum filter factory builds for MicrosoftApplicationAuthMethod. One string
 * validator instance serves four fields, and the date and user validators each serve two.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Validators;

public class MicrosoftApplicationFilterValidator : AdvancedFilterValidator<MicrosoftApplicationFilter>
{
    public MicrosoftApplicationFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<GuidFilter> guidValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<ReferencedEntityStringIdFilter> referencedEntityStringIdFilterValidator,
        IEnumFilterValidatorFactory filterValidatorFactory)
    {
        // The enum validator is built once, when this validator is constructed.
        RuleFor(t => t.AuthMethod).SetValidator(filterValidatorFactory.Create<MicrosoftApplicationAuthMethod>());
        // FluentValidation skips a child validator when its property is null, so unset filters
        // pass.
        RuleFor(t => t.Id).SetValidator(guidValidator);
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.ClientId).SetValidator(stringValidator);
        RuleFor(t => t.TenantId).SetValidator(stringValidator);
        RuleFor(t => t.AzureInstanceTypeName).SetValidator(stringValidator);
        RuleFor(t => t.CreatedByUser).SetValidator(referencedEntityStringIdFilterValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedByUser).SetValidator(referencedEntityStringIdFilterValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
    }
}
