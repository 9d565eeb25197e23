/*
 * Validates a department filter by passing each filterable field to the injected validator for its
 * kind (text, boolean, integer or date); any further rules come from the FilterValidator base.
 */
using FluentValidation;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Departments.Validators;

public class DepartmentFilterValidator : FilterValidator<DepartmentFilter, DepartmentSortOptions>
{
    public DepartmentFilterValidator(IValidator<StringFilter> stringValidator, IValidator<BooleanFilter> booleanValidator, IValidator<DateFilter> dateValidator, IValidator<IntFilter> intValidator)
    {
        // One validator instance serves every field of its kind, so changing the integer
        // validator, for example, also changes the checks on Id and both user-number fields.
        RuleFor(filter => filter.Name).SetValidator(stringValidator);
        RuleFor(filter => filter.IsActive).SetValidator(booleanValidator);
        RuleFor(filter => filter.IsInternal).SetValidator(booleanValidator);
        RuleFor(filter => filter.Id).SetValidator(intValidator);
        RuleFor(filter => filter.ModifiedByUserNumber).SetValidator(intValidator);
        RuleFor(filter => filter.CreatedByUserNumber).SetValidator(intValidator);
        RuleFor(filter => filter.ModifiedDate).SetValidator(dateValidator);
        RuleFor(filter => filter.CreatedDate).SetValidator(dateValidator);
    }
}
