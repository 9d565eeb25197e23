/*
 * Validates the root priority search request by passing the field-level PriorityFilter validator
 * to the generic base, adding no rules of its own.
 */
using FluentValidation;
using Obverel.Domain.Models.Priorities;
namespace Obverel.Domain.Business.Priorities.Validators;

public class RootPriorityFilterValidator : AdvancedRootFilterValidator<PriorityRootFilter, PriorityFilter, PrioritySortOptions>
{
    public RootPriorityFilterValidator(IValidator<PriorityFilter> advancedFilterValidator) : base(advancedFilterValidator)
    {
    }
}
