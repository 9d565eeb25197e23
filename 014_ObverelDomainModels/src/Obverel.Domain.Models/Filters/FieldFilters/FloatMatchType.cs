namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum FloatMatchType
    {
        MatchAny,
        RangeInclusive,
        LessThan,
        GreaterThan,
        LessThanOrEqual,
        GreaterThanOrEqual,
    }
}
