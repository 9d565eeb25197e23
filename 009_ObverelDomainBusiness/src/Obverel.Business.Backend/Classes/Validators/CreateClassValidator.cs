/*
 * Checks a new class's name: it must be non-null, non-empty and at most 50 characters before the
 * repository is asked whether it is unique.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.Models.Classes;

namespace Obverel.Domain.Business.Classes.Validators
{
    public class CreateClassValidator : AbstractValidator<CreateClass>
    {
        public CreateClassValidator(IClassRepository classRepository)
        {
            // DependentRules runs the uniqueness query only when every earlier Name rule passed,
            // so a null or 51-character name never reaches the repository.
            RuleFor(c => c.Name).NotNull().WithMessage("{PropertyName} cannot be null.").NotEmpty().WithMessage("{PropertyName} is required.").MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters.").DependentRules(() =>
            {
                ValidatorsForUniqueness.IsUnique(RuleFor(c => c.Name), async name => await classRepository.IsUnique(name), null);
            });
        }
    }
}
