namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum StringMatchType
    {
        Contains,
        MatchAny,
    }
}
