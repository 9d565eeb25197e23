/*
 * Validates each field of a task filter by handing it to an injected validator chosen by the
 * field's value kind: integer, text, float, boolean or date. All rules are registered in the
 * constructor, so all five validators must be supplied when it is built.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Business.Tasks.Validators
{
    public class TaskFilterValidator : FilterValidator<TaskFilter, TaskSortOptions>
    {
        /// <summary>
        /// One instance serves every field of its kind, so changing the IntFilter rules affects all
        /// four id fields at once.
        /// </summary>
        public TaskFilterValidator(
            IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator,
            IValidator<DateFilter> dateValidator,
            IValidator<BooleanFilter> booleanValidator,
            IValidator<FloatFilter> floatValidator)
        {
            // FluentValidation skips a child validator when the property is null, so an unset
            // field filter passes.
            RuleFor(filter => filter.Id)
                .SetValidator(intValidator);

            RuleFor(filter => filter.Iid)
                .SetValidator(intValidator);

            RuleFor(filter => filter.CreatedByUserIid)
                .SetValidator(intValidator);

            RuleFor(filter => filter.ModifiedByUserIid)
                .SetValidator(intValidator);

            RuleFor(filter => filter.Name)
                .SetValidator(stringValidator);

            RuleFor(filter => filter.Type)
                .SetValidator(stringValidator);

            // DisplayOrder goes through the float rules, so fractional orders such as 1.5 are
            // validated as floats.
            RuleFor(filter => filter.DisplayOrder)
                .SetValidator(floatValidator);

            RuleFor(filter => filter.IsActive)
                .SetValidator(booleanValidator);

            RuleFor(filter => filter.CreatedBy)
                .SetValidator(stringValidator);

            RuleFor(filter => filter.CreatedDate)
                .SetValidator(dateValidator);

            RuleFor(filter => filter.ModifiedBy)
                .SetValidator(stringValidator);

            RuleFor(filter => filter.ModifiedDate)
                .SetValidator(dateValidator);
        }
    }
}
