/*
 * Defines one node of a nested filter tree: child nodes of the same type, combined by And or Or,
 * with an option to negate them.
 */
using Newtonsoft.Json;

namespace Obverel.Domain.Models.Filters;

public enum LogicalOperator
{
    And,
    Or
}

public abstract class AdvancedFilter<T>
{
    [JsonIgnore]
    public bool IsOr => QueryOperator == LogicalOperator.Or;
    public bool NegateAll { get; set; }
    public LogicalOperator QueryOperator { get; set; } = LogicalOperator.And;
    public IEnumerable<T> NestedFilters { get; set; } = new List<T>();
}
