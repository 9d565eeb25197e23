/*
 * Validates a substatus search filter by handing each filterable field to a shared validator for
 * its value type: integer validators for Id and the user-id fields, a string validator for Name, a
 * float validator for DisplayOrder and date validators for the created and modified dates.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.Business.Substatuses.Validators;
public class SubstatusFilterValidator : AdvancedFilterValidator<SubstatusFilter>
{
    public SubstatusFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<FloatFilter> floatValidator)
    {
        RuleFor(t => t.Id).SetValidator(intValidator);
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);

        RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);

    }
}
