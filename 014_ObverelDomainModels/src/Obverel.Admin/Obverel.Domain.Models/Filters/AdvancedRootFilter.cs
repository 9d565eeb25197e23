/*
 * Wraps the root node of a nested filter tree with sorting, and in the paged variant with page
 * number and page size as well.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Filters;

public class UnpagedAdvancedRootFilter<T, TSortFields> : UnpagedFilterBase<TSortFields>
    where T : AdvancedFilter<T>, new()
    where TSortFields : Enum
{
    public T Filter { get; set; } = new();
}

public class AdvancedRootFilter<T, TSortFields> : FilterBase<TSortFields>
    where T : AdvancedFilter<T>, new()
    where TSortFields : Enum
{
    public T Filter { get; set; } = new();
}
