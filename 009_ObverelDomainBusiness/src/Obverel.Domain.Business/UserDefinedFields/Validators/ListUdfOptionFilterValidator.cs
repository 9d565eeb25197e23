/*
 * Validates a list-option filter by passing its Id, Value and DisplayOrder sub-filters to the
 * injected validator matching each one's filter type.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.UserDefinedFields.Validators;

public class ListUdfOptionFilterValidator : FilterValidator<ListUdfOptionFilter, ListUdfOptionSortOptions>
{
    public ListUdfOptionFilterValidator(
        IValidator<IntFilter> intValidator,
        IValidator<StringFilter> stringValidator,
        IValidator<FloatFilter> floatValidator
    )
    {
        RuleFor(luo => luo.Id).SetValidator(intValidator);
        RuleFor(luo => luo.Value).SetValidator(stringValidator);
        // DisplayOrder is checked as a float filter rather than an int filter, matching its
        // fractional ordering values.
        RuleFor(luo => luo.DisplayOrder).SetValidator(floatValidator);
    }
}
