/*
 * Validates the root filter for subtypes by passing the injected SubtypeFilter validator to the
 * generic advanced root-filter validator base.
 */
using FluentValidation;
using Obverel.Domain.Models.Subtypes;

namespace Obverel.Domain.Business.SubTypes.Validators;

public class RootSubtypeFilterValidator : AdvancedRootFilterValidator<SubtypeRootFilter, SubtypeFilter, SubtypeSortOptions>
{
    public RootSubtypeFilterValidator(IValidator<SubtypeFilter> advancedFilterValidator) : base(advancedFilterValidator)
    {
    }
}
