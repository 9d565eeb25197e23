namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum IntMatchType
    {
        MatchAny,
        RangeInclusive,
        LessThan,
        GreaterThan,
        LessThanOrEqual,
        GreaterThanOrEqual,
    }
}
