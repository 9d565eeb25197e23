namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum DateMatchType
    {
        MatchAny,
        IsEmpty,
        HasValue,
        CustomRange,
        Today,
        Yesterday,
        Tomorrow,
        ThisWeek,
        LastWeek,
        NextWeek,
        ThisMonth,
        LastMonth,
        NextMonth,
        ThisYear,
        LastYear,
        NextYear,
        ValueIsBetween,

        // Names the other parts use for this enum.
        List = MatchAny,
        Range = CustomRange,
        Exists = HasValue,
        DoesNotExist = IsEmpty,
    }
}
