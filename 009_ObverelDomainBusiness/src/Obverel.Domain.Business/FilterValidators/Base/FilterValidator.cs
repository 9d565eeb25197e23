using FluentValidation;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business;

/// <summary>
/// Base validator for paged filters: checks the paging and sorting values that every <see cref="FilterBase{TSortFields}"/> carries.
/// Derived validators add the rules of their own field filters.
/// </summary>
public abstract class FilterValidator<TFilter, TSortFields> : AbstractValidator<TFilter>
    where TFilter : FilterBase<TSortFields>
    where TSortFields : Enum
{
    protected FilterValidator()
    {
        RuleFor(filter => filter.PageNumber)
            .GreaterThan(0);

        RuleFor(filter => filter.PageSize)
            .GreaterThanOrEqualTo(0);

        RuleForEach(filter => filter.Sorts)
            .ChildRules(sort =>
            {
                sort.RuleFor(s => s.Field).IsInEnum();
                sort.RuleFor(s => s.Direction).IsInEnum();
            })
            .When(filter => filter.Sorts != null);
    }
}
