namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum GuidMatchType
    {
        /// <summary>
        /// MatchAny is 0 and the default, and HasValue is 1.
        /// </summary>
        MatchAny,
        HasValue,

        // Names the other parts use for this enum.
        List = MatchAny,
        Is = MatchAny,
        Any = MatchAny,
        Equals = MatchAny,
        EqualTo = MatchAny,
        Exists = HasValue,
    }
}
