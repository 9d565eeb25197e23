/*
 * Base for one field's condition: its operand values plus a match type.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters;

#nullable enable

public abstract class BaseFieldFilter<TValue, TOptions>
{
    public TValue? Values { get; set; }
    public TOptions? Type { get; set; }
}
#nullable disable
