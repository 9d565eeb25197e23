namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum EnumMatchType : int
    {
        MatchAny = 0
    }
}
