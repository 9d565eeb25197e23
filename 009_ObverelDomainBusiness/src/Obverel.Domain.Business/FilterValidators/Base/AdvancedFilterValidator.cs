using FluentValidation;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business;

/// <summary>
/// Base validator for advanced (nestable) filters: the logical operator must be known and every nested filter
/// is validated with the same rules as its parent.
/// </summary>
public abstract class AdvancedFilterValidator<TFilter> : AbstractValidator<TFilter>
    where TFilter : AdvancedFilter<TFilter>
{
    protected AdvancedFilterValidator()
    {
        RuleFor(filter => filter.QueryOperator)
            .IsInEnum();

        RuleForEach(filter => filter.NestedFilters)
            .SetValidator(this)
            .When(filter => filter.NestedFilters != null);
    }
}
