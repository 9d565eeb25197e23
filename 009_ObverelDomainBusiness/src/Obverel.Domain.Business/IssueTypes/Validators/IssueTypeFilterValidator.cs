/*
 * Validates each IssueTypeFilter field with the shared validator for that field's filter type. Id
 * fields use the int validator, the date fields use the date validator, both flags use the boolean
 * validator, and DisplayOrder is checked as a float filter.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueTypes;

namespace Obverel.Domain.Business.IssueTypes.Validators;

public class IssueTypeFilterValidator : AdvancedFilterValidator<IssueTypeFilter>
{
    public IssueTypeFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<FloatFilter> floatValidator,
        IValidator<BooleanFilter> booleanValidator
    )
    {
        RuleFor(t => t.Iid).SetValidator(intValidator);
        RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
        RuleFor(t => t.IsActive).SetValidator(booleanValidator);
        RuleFor(t => t.TooltipIsAgentOnly).SetValidator(booleanValidator);
    }
}
