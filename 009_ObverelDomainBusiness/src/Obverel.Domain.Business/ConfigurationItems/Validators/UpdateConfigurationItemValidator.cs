/*
 * Checks an update to a configuration item with the same Name, Type and Description limits as
 * creation. Name uniqueness is checked against the repository together with the item's Id, and the
 * Id must be positive and refer to an existing item.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using Obverel.Domain.Models.ConfigurationItems;

namespace Obverel.Domain.Business.ConfigurationItems.Validators
{
  public class UpdateConfigurationItemValidator : AbstractValidator<UpdateConfigurationItem>
  {
    public UpdateConfigurationItemValidator(IConfigurationItemRepository configItemRepository)
    {


      RuleFor(configurationItem => configurationItem.Name)
        .MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters")
        .NotNull().WithMessage("{PropertyName} cannot be null")
        .NotEmpty().WithMessage("{PropertyName} cannot be empty")
        .DependentRules(() =>
        {
          RuleFor(item => item.Name)
            .IsUnique(async (UpdateConfigurationItem item, string name) =>
            {
              return await configItemRepository.IsUnique(item.Id, name);
            });
        });


      RuleFor(configurationItem => configurationItem.Type)
        .Length(1, 50).MaximumLength(50).WithMessage("{PropertyName} cannot exceed 50 characters")
        .NotNull().WithMessage("{PropertyName} cannot be null")
        .NotEmpty().WithMessage("{PropertyName} cannot be empty");


      RuleFor(configurationItem => configurationItem.Description)
        .MaximumLength(2000).WithMessage("{PropertyName} cannot exceed 2000 characters");

      RuleFor(configurationItem => configurationItem.Id)
        .NotNull().WithMessage("{PropertyName} cannot be null.")
        .GreaterThan(0).WithMessage("{PropertyName} must be greater than 0.")
        .DoesExist(async (id) =>
        {
          // The batch existence query is reused for one id by wrapping it in a single-element
          // list.
          var result = await configItemRepository.DoAllExist(new List<int> { id });
          return result;
        });

    }
  }
}
