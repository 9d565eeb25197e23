/*
 * Validates a region to be created. Code must be present, at most 25 characters and not already
 * stored; Name follows the same rules with a limit of 50. Uniqueness is checked by running an
 * exact-match repository search for each value.
 */
using FluentValidation;
using FluentValidation.Internal;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Locations.Validators;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.Models.Region;

namespace Obverel.Domain.Business.Regions.Validators;

public class CreateRegionValidator : AbstractValidator<CreateRegion>
{
  /// <summary>
  /// In Single mode a message reads, for example, "Code: NORTH already exists". In Many mode the
  /// collection index comes first, as in "3: Code (NORTH) already exists", so the failing row can
  /// be found.
  /// </summary>
  private static readonly Dictionary<CreateMode, string> _messagePrefixMapping
    = new()
    {
      { CreateMode.Single, "{PropertyName}: {PropertyValue} " },
      { CreateMode.Many, "{CollectionIndex}: {PropertyName} ({PropertyValue}) " },
    };

  public CreateRegionValidator(IRegionsRepository regionsRepository, CreateMode createMode = CreateMode.Single)
  {
    var prefix = _messagePrefixMapping[createMode];

    // NotEmpty keeps its default message, while the custom text attaches only to NotNull.
    RuleFor(r => r.Code)
      .NotEmpty()
      .NotNull().WithMessage(prefix + "is required")
      .MaximumLength(25).WithMessage(prefix + "must be less than {MaxLength} characters long")
      .IsUnique(async id => await RegionIdIsUnique(id, regionsRepository)).WithMessage(prefix + "already exists");

    RuleFor(r => r.Name)
      .NotEmpty()
      .NotNull().WithMessage(prefix + "is required")
      .MaximumLength(50).WithMessage(prefix + "must be less than {MaxLength} characters long")
      .IsUnique(async name => await RegionNameIsUnique(name, regionsRepository)).WithMessage(prefix + "already exists");
  }

  private static async Task<bool> RegionIdIsUnique(string regionId, IRegionsRepository regionsRepository)
  {
    var regionsResult = await regionsRepository.Search(new RegionFilter
    {
      Code = new()
      {
        Type = Models.Filters.FieldFilters.StringMatchType.Equals,
        Values = [regionId],
      },
    });

    // A value counts as unique only when the search finds exactly zero matches. A null result
    // makes the expression false, so the value is then reported as already existing.
    return regionsResult?.TotalItems is 0;
  }

  private static async Task<bool> RegionNameIsUnique(string name, IRegionsRepository regionsRepository)
  {
    var regionsResult = await regionsRepository.Search(new RegionFilter
    {
      Name = new()
      {
        Type = Models.Filters.FieldFilters.StringMatchType.Equals,
        Values = [name],
      },
    });

    return regionsResult?.TotalItems is 0;
  }
}
