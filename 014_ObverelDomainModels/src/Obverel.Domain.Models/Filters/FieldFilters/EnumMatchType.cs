namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum EnumMatchType : int
    {
        MatchAny = 0,

        // Names the other parts use for this enum.
        Equals,
        All,
        In,
        EQUAL_TO,
    }
}
