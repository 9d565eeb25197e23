/*
 * Applies all TaskBaseValidator rules, and also requires Id to be non-null.
 */
using FluentValidation;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Business.Tasks.Validators;

public class UpdateTaskValidator : AbstractValidator<UpdateTask>
{
    public UpdateTaskValidator()
    {
        Include(new TaskBaseValidator());

        RuleFor(task => task.Id).NotNull();
    }
}
