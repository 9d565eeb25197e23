/*
 * Checks a new configuration item before creation: Name, Type and Description must fit their
 * length limits, and Name must also pass a uniqueness check against the repository.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using Obverel.Domain.Models.ConfigurationItems;

namespace Obverel.Domain.Business.ConfigurationItems.Validators
{
  public class CreateConfigurationItemValidator : AbstractValidator<CreateConfigurationItem>
  {
    public CreateConfigurationItemValidator(IConfigurationItemRepository configItemRepository)
    {
      RuleFor(configurationItem => configurationItem.Name)
        .MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters")
        .NotNull().WithMessage("{PropertyName} cannot be null")
        .NotEmpty().WithMessage("{PropertyName} cannot be empty")
        .DependentRules(() =>
        {
          RuleFor(item => item.Name)
            .IsUnique(async (string name) =>
            {
              return await configItemRepository.IsUnique(name);
            });
        });


      // Length(1, 50) passes on null, so a null Type fails only NotNull, while an empty string
      // fails both Length and NotEmpty.
      RuleFor(configurationItem => configurationItem.Type)
        .Length(1, 50).MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters")
        .NotNull().WithMessage("{PropertyName} cannot be null")
        .NotEmpty().WithMessage("{PropertyName} cannot be empty");

      RuleFor(configurationItem => configurationItem.Description)
        .MaximumLength(2000).WithMessage("{PropertyName} cannot exceed 2000 characters");
    }
  }
}
