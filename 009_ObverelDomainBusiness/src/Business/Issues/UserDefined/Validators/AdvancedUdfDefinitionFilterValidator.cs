/*
 * Validates each criterion of a UDF definitions filter with a validator matched to its field type:
 * integer for Iid, string for Name, UdfType enum for Type and boolean for IsPrivate. These rules
 * are added on top of whatever the AdvancedFilterValidator base applies.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class AdvancedUdfDefinitionFilterValidator : AdvancedFilterValidator<UdfDefinitionsFilter>
{
    public AdvancedUdfDefinitionFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IEnumFilterValidatorFactory enumValidator,
        IValidator<BooleanFilter> booleanValidator)
    {
        RuleFor(x => x.Iid).SetValidator(intValidator);
        RuleFor(x => x.Name).SetValidator(stringValidator);
        RuleFor(x => x.Type).SetValidator(enumValidator.Create<UdfType>());
        RuleFor(x => x.IsPrivate).SetValidator(booleanValidator);
    }
}
