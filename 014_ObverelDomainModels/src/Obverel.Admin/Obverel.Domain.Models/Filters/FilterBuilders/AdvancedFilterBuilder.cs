/*
 * Builds a tree of filter nodes fluently: each builder owns one node and a list of children, and
 * Build attaches that list as the node's NestedFilters. Where adds the clause to the current node
 * when that node is And, and puts it in a new And child under an Or node. WhereOr does the
 * reverse. The Not variants always put the clause in a new negated child, which is Or for
 * WhereNotOr. Build returns the same node each time and shares the child list with it, so later
 * calls on the builder still change that node.
 */
namespace Obverel.Domain.Models.Filters.FilterBuilders;

public class AdvancedFilterBuilder<T> where T : AdvancedFilter<T>, new()
{
    private readonly T _filter = new();
    private readonly List<T> _children = [];
    
    private AdvancedFilterBuilder<T> AsOr()
    {
        _filter.QueryOperator = LogicalOperator.Or;
        return this;
    }
    
    private AdvancedFilterBuilder<T> AsNot()
    {
        _filter.NegateAll = true;
        return this;
    }

    public AdvancedFilterBuilder<T> WhereOr(Func<AdvancedFilterBuilder<T>, AdvancedFilterBuilder<T>> clause)
    {
        if (_filter.IsOr)
        {
            return clause(this);
        }
        // From an And root, WhereOr(b => b.Where(x).Where(y)) creates an Or child that holds two
        // And children, one for each Where.
        _children.Add(clause(new AdvancedFilterBuilder<T>().AsOr()).Build());
        return this;
    }
    
    public AdvancedFilterBuilder<T> WhereNotOr(Func<AdvancedFilterBuilder<T>, AdvancedFilterBuilder<T>> clause)
    {
        if (_filter.IsOr)
        {
            _children.Add(clause(new AdvancedFilterBuilder<T>().AsOr().AsNot()).Build());
            return this;
        }
        _children.Add(clause(new AdvancedFilterBuilder<T>().AsOr().AsNot()).Build());
        return this;
    }
    
    public AdvancedFilterBuilder<T> Where(Func<AdvancedFilterBuilder<T>, AdvancedFilterBuilder<T>> clause)
    {
        if (_filter.IsOr)
        {
            _children.Add(clause(new AdvancedFilterBuilder<T>()).Build());
            return this;
        }
        return clause(this);
    }
    
    public AdvancedFilterBuilder<T> WhereNot(Func<AdvancedFilterBuilder<T>, AdvancedFilterBuilder<T>> clause)
    {
        if (_filter.IsOr)
        {
            _children.Add(clause(new AdvancedFilterBuilder<T>().AsNot()).Build());
            return this;
        }
        _children.Add(clause(new AdvancedFilterBuilder<T>().AsNot()).Build());
        return this;
    }

    public AdvancedFilterBuilder<T> Set(Action<T> clause)
    {
        clause(_filter);
        return this;
    }
    
    public T Build()
    {
        _filter.NestedFilters = _children;
        return _filter;
    }
}
