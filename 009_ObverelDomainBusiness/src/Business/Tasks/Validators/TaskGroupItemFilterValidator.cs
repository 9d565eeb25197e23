/*
 * Checks a task group item filter's Id and TaskGroupId with one injected IntFilter validator; no
 * other fields get rules here.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Business.Tasks.Validators
{
	public class TaskGroupItemFilterValidator : FilterValidator<TaskGroupItemFilter, TaskGroupItemSortOptions>
	{
		public TaskGroupItemFilterValidator(IValidator<IntFilter> intValidator)
		{
			RuleFor(t => t.Id).SetValidator(intValidator);
			RuleFor(t => t.TaskGroupId).SetValidator(intValidator);
		}
	}
}
