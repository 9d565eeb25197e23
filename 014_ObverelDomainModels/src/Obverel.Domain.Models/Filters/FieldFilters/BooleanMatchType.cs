namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum BooleanMatchType : int
    {
        IsTrue = 0,
        IsFalse = 1
    }
}
