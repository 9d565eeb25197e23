/*
 * Validates a CreateTaskGroup: a name of 1 to 50 characters and non-negative display and
 * dependency orders.
 */
using FluentValidation;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.Domain.Business.Tasks.Validators
{
	/// <summary>A Task Group validator.</summary>
	/// <seealso cref="AbstractValidator{CreateTaskGroup}"/>
	public class CreateTaskGroupValidator : AbstractValidator<CreateTaskGroup>
	{
		public CreateTaskGroupValidator()
		{
			// NotEmpty also rejects null or whitespace-only names, which Length alone accepts.
			RuleFor(t => t.Name).NotEmpty().Length(1, 50);
			RuleFor(t => t.DisplayOrder).GreaterThanOrEqualTo(0);
			RuleFor(t => t.DependencyOrder).GreaterThanOrEqualTo(0);
		}
	}
}
