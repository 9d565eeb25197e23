/*
 * Validates the root configuration item filter by giving the injected item filter validator to the
 * AdvancedRootFilterValidator base; it adds no rules of its own.
 */
using FluentValidation;
using Obverel.Domain.Models.ConfigurationItems;

namespace Obverel.Domain.Business.ConfigurationItems.Validators;

public class RootConfigurationItemFilterValidator : AdvancedRootFilterValidator<ConfigurationItemRootFilter, ConfigurationItemFilter, ConfigurationItemSortOptions>
{
  public RootConfigurationItemFilterValidator(IValidator<ConfigurationItemFilter> advancedFilterValidator) :
    base(advancedFilterValidator)
  {
  }
}
