namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum GuidMatchType
    {
        MatchAny,
        HasValue,
    }
}
