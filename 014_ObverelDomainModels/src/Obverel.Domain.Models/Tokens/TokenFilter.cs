/*
 * Filters tokens with a Category condition and a CategoryOrFieldName condition, with
 * TokenSortOptions for sorting.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Tokens;

public class TokenFilter : FilterBase<TokenSortOptions>
{
    public StringFilter? Category { get; set; }
    public StringFilter? CategoryOrFieldName { get; set; }
}
