using FluentValidation;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business;

/// <summary>
/// Base validator for the root of an advanced filter: paging and sorting as in <see cref="FilterValidator{TFilter,TSortFields}"/>,
/// and the filter it holds checked by the advanced filter validator handed in.
/// </summary>
public abstract class AdvancedRootFilterValidator<TRootFilter, TFilter, TSortFields> : FilterValidator<TRootFilter, TSortFields>
    where TRootFilter : AdvancedRootFilter<TFilter, TSortFields>
    where TFilter : AdvancedFilter<TFilter>, new()
    where TSortFields : Enum
{
    protected AdvancedRootFilterValidator(IValidator<TFilter> advancedFilterValidator)
    {
        RuleFor(root => root.Filter)
            .SetValidator(advancedFilterValidator)
            .When(root => root.Filter != null);
    }
}
