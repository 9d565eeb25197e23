namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum EnumMatchType : int
    {
        /// <summary>
        /// Every name here is 0, so all of them mean MatchAny.
        /// </summary>
        MatchAny = 0,

        // Names the other parts use for this enum.
        Equals = MatchAny,
        All = MatchAny,
        In = MatchAny,
        EQUAL_TO = MatchAny,
        List = MatchAny,
        Any = MatchAny,
    }
}
