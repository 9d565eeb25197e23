/*
 * Validates a configuration item filter by handing each field's sub-filter to the injected
 * validator for its value kind, on top of any rules from the AdvancedFilterValidator base.
 */
using FluentValidation;
using Obverel.Domain.Models.ConfigurationItems;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.ConfigurationItems.Validators;

public class ConfigurationItemFilterValidator : AdvancedFilterValidator<ConfigurationItemFilter>
{
  public ConfigurationItemFilterValidator(IValidator<StringFilter> stringValidator, IValidator<IntFilter> intValidator, IValidator<BooleanFilter> booleanValidator, IValidator<DateFilter> dateValidator)
  {
    RuleFor(t => t.Id).SetValidator(intValidator);
    RuleFor(t => t.Name).SetValidator(stringValidator);
    RuleFor(t => t.Type).SetValidator(stringValidator);
    RuleFor(t => t.IsActive).SetValidator(booleanValidator);
    RuleFor(t => t.Description).SetValidator(stringValidator);
    // ModifiedByUserIid is checked as an integer filter while ModifiedByUserId is checked as a
    // string filter.
    RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
    RuleFor(t => t.ModifiedByUserId).SetValidator(stringValidator);
    RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
  }
}
