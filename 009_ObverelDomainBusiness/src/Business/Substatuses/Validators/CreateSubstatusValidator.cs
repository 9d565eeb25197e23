/*
 * Validates a new substatus: its Name must be present and at most 50 characters, and the
 * repository is asked whether the name is unique only after those checks pass.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.Business.Substatuses.Validators;
public class CreateSubstatusValidator : AbstractValidator<CreateSubstatus>
{
    public CreateSubstatusValidator(ISubstatusRepository substatusRepository)
    {

        RuleFor(subStatus => subStatus.Name).MaximumLength(50).WithMessage("{PropertyName} must not exceed 50 characters.")
            .NotEmpty().WithMessage("{PropertyName} is required.").NotNull().WithMessage("{PropertyName} is required.")
            .DependentRules(() =>
            {
                // For example, a 60-character name fails the length rule, and no uniqueness query
                // runs.
                RuleFor(substatus => substatus.Name).IsUnique(async name => await substatusRepository.IsUnique(name));
            });
    }

}
