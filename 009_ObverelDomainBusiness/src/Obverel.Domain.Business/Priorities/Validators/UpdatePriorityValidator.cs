/*
 * Input rules for updating a priority. They match the create rules for name, message, display
 * order and color, but also require an Id that the repository confirms exists. The Id is passed
 * along with the name to the uniqueness check.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Priorities.Interfaces;
using Obverel.Domain.Models.Priorities;


namespace Obverel.Domain.Business.Priorities.Validators;

public class UpdatePriorityValidator : AbstractValidator<UpdatePriority>
{
    public UpdatePriorityValidator(IPriorityRepository priorityRepository)
    {
        // The existence lookup is a dependent rule, so it runs only when Id is not null. The
        // single Id is wrapped in a one-element collection for DoAllExist.
        RuleFor(priority => priority.Id)
            .NotNull().WithMessage("{PropertyName} cannot be null.")
            .DependentRules(() =>
                RuleFor(priority => priority.Id)
                    .DoesExist(async (id) =>
                    {
                        return await priorityRepository.DoAllExist([id]);
                    })
            );
        RuleFor(priority => priority.Name)
            .NotNull().WithMessage("{PropertyName} is required.")
            .MaximumLength(50).WithMessage("{PropertyName} must not exceed 50 characters.")
            .NotEmpty().WithMessage("{PropertyName} is required.")
            .DependentRules(() =>
            {
                // Unlike the create rule, this overload receives the whole UpdatePriority, and its
                // Id is passed with the name to IsUnique. It runs only after the name passes its
                // null, length and empty checks.
                RuleFor(priority => priority.Name)
                .IsUnique(async (priority, name) =>
                {
                    return await priorityRepository.IsUnique(priority.Id, name);
                });
            });
        RuleFor(priority => priority.Message)
            .MaximumLength(256);
        // As on create, zero is allowed and negative display orders are rejected.
        RuleFor(priority => priority.DisplayOrder)
            .GreaterThanOrEqualTo(0);
        // As on create, a null, empty or whitespace color skips the hex check, while any other
        // value must pass it.
        When(priority => !string.IsNullOrWhiteSpace(priority.Color), () =>
        {
            RuleFor(priority => priority.Color)
                .IsValidHexColorString();
        });
    }
}
