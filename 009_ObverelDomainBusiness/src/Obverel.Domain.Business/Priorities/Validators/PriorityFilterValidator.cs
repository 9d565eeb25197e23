/*
 * Validates the field-level search filter for priorities by handing each filterable column to the
 * validator for its filter type. Integer filters cover the identifier columns, string filters the
 * text columns, date filters the timestamps, and a float filter the display order.
 * FluentValidation skips a child validator when its property is null, so unset fields impose no
 * rules.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Priorities;


namespace Obverel.Domain.Business.Priorities.Validators;

public class PriorityFilterValidator : AdvancedFilterValidator<PriorityFilter>
{
    public PriorityFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<FloatFilter> floatValidator
        )
    {
        RuleFor(t => t.Id).SetValidator(intValidator);
        RuleFor(t => t.Iid).SetValidator(intValidator);
        RuleFor(t => t.Name).SetValidator(stringValidator);
        // DisplayOrder is checked with the float filter validator, not the integer one.
        RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
        RuleFor(t => t.Message).SetValidator(stringValidator);
        RuleFor(t => t.Color).SetValidator(stringValidator);
        RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
    }
}
