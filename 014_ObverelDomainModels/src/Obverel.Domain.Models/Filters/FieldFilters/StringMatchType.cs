namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum StringMatchType
    {
        Contains,
        MatchAny,

        // Names the other parts use for this enum.
        IsInList,
        StartsWith,
        ExactMatchCaseInsensitive,
        Equal_To,
        In,
        Is,
        Equal,
    }
}
