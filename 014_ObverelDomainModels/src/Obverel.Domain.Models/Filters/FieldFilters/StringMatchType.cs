/*
 * Contains is 0 and MatchAny is 1, and every alias below equals MatchAny.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum StringMatchType
    {
        Contains,
        MatchAny,

        // Names the other parts use for this enum.
        IsInList = MatchAny,
        /// <summary>
        /// StartsWith follows the alias IsInList, so it takes MatchAny plus one, 2, and is not an
        /// alias.
        /// </summary>
        StartsWith,
        ExactMatchCaseInsensitive = MatchAny,
        Equal_To = MatchAny,
        In = MatchAny,
        Is = MatchAny,
        Equal = MatchAny,
        List = MatchAny,
        Exact = MatchAny,
        ExactMatch = MatchAny,
        Match = MatchAny,
        Equals = MatchAny,
        IncludesAnyOf = MatchAny,
    }
}
