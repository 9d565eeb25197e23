/*
 * Applies all CreateTaskGroupValidator rules, and also requires Id to be non-default and at least
 * 1, so 0 and negative ids fail.
 */
using FluentValidation;
using Obverel.Domain.Models.Tasks.TaskGroups;

namespace Obverel.Domain.Business.Tasks.Validators;

public class UpdateTaskGroupValidator : AbstractValidator<UpdateTaskGroup>
{
    public UpdateTaskGroupValidator()
    {
        Include(new CreateTaskGroupValidator());

        RuleFor(t => t.Id)
            .NotEmpty()
            .GreaterThanOrEqualTo(1);
    }
}
