/*
 * Validates a substatus update with two independent rule chains: Id must be set and then exist in
 * the repository, and Name must be present, at most 50 characters and then unique.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.Business.Substatuses.Validators;
public class UpdateSubstatusValidator : AbstractValidator<UpdateSubstatus>
{
    public UpdateSubstatusValidator(ISubstatusRepository substatusRepository)
    {

        RuleFor(subStatus => subStatus.Id).NotNull().WithMessage("{PropertyName} is required.")
            .DependentRules(() =>
            {
                // The single id is wrapped in a one-element collection for DoAllExist.
                RuleFor(substatus => substatus.Id).DoesExist(async (id) => await substatusRepository.DoAllExist([id]));
            });
        RuleFor(subStatus => subStatus.Name).MaximumLength(50).WithMessage("{PropertyName} must not exceed 50 characters.")
            .NotEmpty().WithMessage("{PropertyName} is required.").NotNull().WithMessage("{PropertyName} is required.")
            .DependentRules(() =>
            {
                // Unlike the create check, this uniqueness query passes the substatus Id as well
                // as the name.
                RuleFor(substatus => substatus.Name).IsUnique(async (substatus,name) => await substatusRepository.IsUnique(substatus.Id,name));
            });

    }
}
