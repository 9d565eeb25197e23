/*
 * Checks a region search filter by handing each field to a shared validator for its type. Iid uses
 * the int validator, the two date fields use the date validator, and Code, Name, CreatedBy and
 * ModifiedBy use the string validator. The base class is typed with RegionSortOptions.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Region;

namespace Obverel.Domain.Business.Regions.Validators;

public class RegionsFilterValidator : FilterValidator<RegionFilter, RegionSortOptions>
{
  public RegionsFilterValidator(IValidator<StringFilter> stringValidator, IValidator<DateFilter> dateValidator, IValidator<IntFilter> intValidator)
  {
    RuleFor(f => f.Iid).SetValidator(intValidator);
    RuleFor(f => f.Code).SetValidator(stringValidator);
    RuleFor(f => f.Name).SetValidator(stringValidator);
    RuleFor(f => f.CreatedBy).SetValidator(stringValidator);
    RuleFor(f => f.CreatedDate).SetValidator(dateValidator);
    RuleFor(f => f.ModifiedBy).SetValidator(stringValidator);
    RuleFor(f => f.ModifiedDate).SetValidator(dateValidator);
  }
}
