namespace Obverel.Domain.Models.Filters.FieldFilters
{
    // The names the other parts use stand right after the name they mean, so that ToString() keeps the first name.
    public enum DateMatchType
    {
        MatchAny,
        List = MatchAny,
        /// <summary>
        /// An implicit member counts on from the alias above it, giving IsEmpty 1, HasValue 2,
        /// CustomRange 3 and Today 4.
        /// </summary>
        IsEmpty,
        DoesNotExist = IsEmpty,
        HasValue,
        Exists = HasValue,
        CustomRange,
        Range = CustomRange,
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
        ValueIsBetween
    }
}
