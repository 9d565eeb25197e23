/*
 * Validates a severity filter by handing each filterable field to the injected validator for its
 * filter kind. Integer identifiers, the text name and description, the float display order, and
 * the created and modified dates each use their own validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.Severities;

namespace Obverel.Domain.Business.SLA.Validators;

public class SeverityFilterValidator : AdvancedFilterValidator<SeverityFilter>
{
    public SeverityFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<FloatFilter> floatValidator)
    {
        // A null field filter skips its child validator, so a SeverityFilter with no fields set
        // produces no errors from these rules.
        RuleFor(t => t.Id)
            .SetValidator(intValidator);

        RuleFor(t => t.Iid)
            .SetValidator(intValidator);

        RuleFor(t => t.CreatedByUserIid)
            .SetValidator(intValidator);

        RuleFor(t => t.ModifiedByUserIid)
            .SetValidator(intValidator);

        RuleFor(t => t.Name)
            .SetValidator(stringValidator);

        RuleFor(t => t.Description)
            .SetValidator(stringValidator);

        RuleFor(t => t.DisplayOrder)
            .SetValidator(floatValidator);

        RuleFor(t => t.CreatedDate)
            .SetValidator(dateValidator);

        RuleFor(t => t.ModifiedDate)
            .SetValidator(dateValidator);
    }
}
