/*
 * Checks an update request in two independent chains: the id must be positive and then exist in
 * the repository, and the name must be non-null, non-empty, at most 50 characters and then unique.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Classes.Interfaces;
using Obverel.Domain.Models.Classes;

namespace Obverel.Domain.Business.Classes.Validators
{
    public class UpdateClassValidator : AbstractValidator<UpdateClass>
    {
        public UpdateClassValidator(IClassRepository classRepository)
        {
            RuleFor(c => c.Id).NotNull().WithMessage("{PropertyName} cannot be null.").GreaterThan(0).WithMessage("{PropertyName} must be greater than 0.").DependentRules(() =>
            {
                // DoAllExist receives a one-element list; an id of 0 or -3 fails GreaterThan first
                // and never queries the repository.
                ValidatorsForExistingEntity.DoesExist(RuleFor(c => c.Id), id => classRepository.DoAllExist([id]));
            });
            RuleFor(c => c.Name).NotNull().WithMessage("{PropertyName} cannot be null.").NotEmpty().WithMessage("{PropertyName} is required.").MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters.").DependentRules(() =>
            {
                // Passes the whole request so the uniqueness query gets the class's own id
                // together with the name, whereas the create check sends the name alone.
                ValidatorsForUniqueness.IsUnique(RuleFor(c => c.Name), async (UpdateClass c, string name) => await classRepository.IsUnique(c.Id, name));
            });
        }
    }
}
