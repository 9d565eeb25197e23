/*
 * Validates an advanced subtype filter field by field. Each filterable property is checked by the
 * injected validator for its filter kind: int for Iid and ParentIid, float for DisplayOrder, date
 * for the two timestamps, string for Name and Tooltip, and boolean for the two flags.
 * FluentValidation skips child validators for properties left null, so only the fields a caller
 * sets are checked.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.Business.SubTypes.Validators;

public class SubtypeFilterValidator : AdvancedFilterValidator<SubtypeFilter>
{
    public SubtypeFilterValidator
    (IValidator<StringFilter> stringValidator, IValidator<IntFilter> intValidator, IValidator<DateFilter> dateValidator, IValidator<FloatFilter> floatValidator, IValidator<BooleanFilter> booleanValidator)
    {
        RuleFor(t => t.Iid).SetValidator(intValidator);
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.ParentIid).SetValidator(intValidator);
        RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
        RuleFor(t => t.Tooltip).SetValidator(stringValidator);
        RuleFor(t => t.TooltipIsAgentOnly).SetValidator(booleanValidator);
        RuleFor(t => t.IsActive).SetValidator(booleanValidator);
    }
}
