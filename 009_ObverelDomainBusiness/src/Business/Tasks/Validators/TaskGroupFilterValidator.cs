/*
 * Validates a task group filter field by field, each through the injected validator for that
 * field's value kind. It extends the advanced filter validator rather than the FilterValidator
 * base used for task filters.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.Domain.Business.Tasks.Validators
{
    public class TaskGroupFilterValidator : AdvancedFilterValidator<TaskGroupFilter>
    {
        /// <summary>
        /// Integer rules cover only Id here, while both order fields use the float validator, so a
        /// DependencyOrder of 2.5 is checked by the float rules.
        /// </summary>
        public TaskGroupFilterValidator(
            IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator,
            IValidator<DateFilter> dateValidator,
            IValidator<BooleanFilter> booleanValidator,
            IValidator<FloatFilter> floatValidator)
        {
            RuleFor(t => t.Id).SetValidator(intValidator);
            RuleFor(t => t.Name).SetValidator(stringValidator);
            RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
            RuleFor(t => t.DependencyOrder).SetValidator(floatValidator);
            RuleFor(t => t.IsActive).SetValidator(booleanValidator);
            RuleFor(t => t.CreatedBy).SetValidator(stringValidator);
            RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
            RuleFor(t => t.ModifiedBy).SetValidator(stringValidator);
            RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
        }
    }
}
