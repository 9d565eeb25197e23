/*
 * Pairs a user-defined field's Id with a filter of type TFilter.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue;

public class UserDefinedFilter<TFilter>
{
    public int Id { get; set; }
    public TFilter? Filter { get; set; } = default!;
}
