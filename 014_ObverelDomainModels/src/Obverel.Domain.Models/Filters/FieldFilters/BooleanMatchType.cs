namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum BooleanMatchType : int
    {
        IsTrue = 0,
        IsFalse = 1,

        // Names the other parts use for this enum.
        Equal_To,
        Not_Equal_To,
        In,
    }
}
