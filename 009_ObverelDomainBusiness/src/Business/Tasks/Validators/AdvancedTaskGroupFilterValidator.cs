/*
 * Specializes the advanced root filter validation for task group filters and sort options, passing
 * the injected TaskGroupFilter validator straight to the base constructor.
 */
using FluentValidation;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.Domain.Business.Tasks.Validators
{
	public class AdvancedTaskGroupFilterValidator : AdvancedRootFilterValidator<AdvancedTaskGroupFilter, TaskGroupFilter, TaskGroupSortOptions>
	{
		public AdvancedTaskGroupFilterValidator(IValidator<TaskGroupFilter> advancedFilterValidator) : base(advancedFilterValidator)
		{
		}
	}
}
