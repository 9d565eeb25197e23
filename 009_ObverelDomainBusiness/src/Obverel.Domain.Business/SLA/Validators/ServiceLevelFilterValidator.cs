/*
 * Validates a service level filter by handing each filterable field to the injected validator for
 * its filter kind. Integer identifiers, the text name and comment, the float display order, and
 * the created and modified dates each use their own validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.ServiceLevels;

namespace Obverel.Domain.Business.SLA.Validators;

public class ServiceLevelFilterValidator : AdvancedFilterValidator<ServiceLevelFilter>
{
    public ServiceLevelFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<FloatFilter> floatValidator)
    {
        // Each field filter is optional, and FluentValidation skips a child validator when the
        // property is null, so only the filters a caller sets are checked.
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

        RuleFor(t => t.Comment)
            .SetValidator(stringValidator);

        RuleFor(t => t.DisplayOrder)
            .SetValidator(floatValidator);

        RuleFor(t => t.CreatedDate)
            .SetValidator(dateValidator);

        RuleFor(t => t.ModifiedDate)
            .SetValidator(dateValidator);
    }
}
