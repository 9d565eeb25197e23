/*
 * Validates a class search filter by handing each filterable field to the injected validator for
 * its filter type: integers for the id and user id fields, string for the name, float for display
 * order, dates for the created and modified times, and boolean for the active flag.
 */
using FluentValidation;
using Obverel.Domain.Models.Classes;

namespace Obverel.Domain.Business.Classes.Validators
{
    public class ClassFilterValidator : AdvancedFilterValidator<ClassFilter>
    {
        public ClassFilterValidator(
            IValidator<Models.Filters.FieldFilters.StringFilter> stringValidator,
            IValidator<Models.Filters.FieldFilters.IntFilter> intValidator,
            IValidator<Models.Filters.FieldFilters.DateFilter> dateValidator,
            IValidator<Models.Filters.FieldFilters.FloatFilter> floatValidator,
            IValidator<Models.Filters.FieldFilters.BooleanFilter> booleanValidator
        )
        {
            // FluentValidation skips a child validator when the property is null, so fields the
            // caller leaves unset are not checked.
            RuleFor(t => t.Id).SetValidator(intValidator);
            RuleFor(t => t.Iid).SetValidator(intValidator);
            RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
            RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
            RuleFor(t => t.Name).SetValidator(stringValidator);
            RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
            RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
            RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
            RuleFor(t => t.IsActive).SetValidator(booleanValidator);
        }
    }
}
