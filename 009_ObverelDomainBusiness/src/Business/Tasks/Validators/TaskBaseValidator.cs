/*
 * Declares FluentValidation rules for a task's type and name.
 */
using System.Collections.Generic;
using FluentValidation;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Business.Tasks.Validators
{
	/// <summary>A Task validator.</summary>
	public class TaskBaseValidator : AbstractValidator<TaskBase>
	{
		public TaskBaseValidator()
		{
			List<string> validTypes = new List<string>() { "Complete", "Yes/No" };
			RuleFor(task => task.Type).NotNull();
			RuleFor(task => task.Type).NotEmpty();
			// List.Contains matches exactly and case-sensitively, so "complete" or "yes/no" fail.
			RuleFor(task => task.Type).Must(taskType => validTypes.Contains(taskType));
			RuleFor(task => task.Name).NotNull();
			// Bounds are inclusive: 1 to 50 characters pass.
			RuleFor(task => task.Name).Length(1, 50);
		}
	}
}
