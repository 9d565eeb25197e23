/*
 * Validates a new severity by limiting the lengths of its name and description and by requiring
 * both of them. It also checks through the repository that the name is unique.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models.SLA.Severities;

namespace Obverel.Domain.Business.SLA.Validators;

public class CreateSeverityValidator : AbstractValidator<CreateSeverity>
{
    public CreateSeverityValidator(ISeverityRepository severityRepository)
    {
        // DependentRules runs the repository uniqueness query only when the length, empty and null
        // checks on the name all pass, so an invalid name never reaches the database.
        RuleFor(severity => severity.Name).MaximumLength(50)
            .WithMessage("{PropertyName} must be less than 50 characters.").NotEmpty()
            .WithMessage("{PropertyName} is required.").NotNull().WithMessage("{PropertyName} is required.").DependentRules(() =>
                ValidatorsForUniqueness.IsUnique(RuleFor(severity => severity.Name), async name => await severityRepository.IsUnique(name)));

        RuleFor(severity => severity.Description).MaximumLength(256)
            .WithMessage("{PropertyName} must be less than 256 characters.").NotEmpty()
            .WithMessage("{PropertyName} is required.").NotNull().WithMessage("{PropertyName} is required.");
    }
}
