/*
 * Boolean field condition; a bool converts to it implicitly, so true gives Type IsTrue and Values
 * [true].
 */
namespace Obverel.Domain.Models.Filters.FieldFilters;

public class BooleanFilter: BaseFieldFilter<List<bool>, BooleanMatchType>
{
    public static implicit operator BooleanFilter(bool b) => new()
    {
        Type = b ? BooleanMatchType.IsTrue : BooleanMatchType.IsFalse,
        Values = [b],
    };
}
