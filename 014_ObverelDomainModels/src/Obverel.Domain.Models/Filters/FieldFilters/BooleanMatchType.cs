namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum BooleanMatchType : int
    {
        /// <summary>
        /// IsTrue is 0 and the default. Aliases share numbers, so a switch may list only one name
        /// per value.
        /// </summary>
        IsTrue = 0,
        IsFalse = 1,

        // Names the other parts use for this enum.
        Equal_To = IsTrue,
        Not_Equal_To = IsFalse,
        In = IsTrue,
        Exists = IsTrue,
        DoesNotExist = IsFalse,
        Equals = IsTrue,
        Exact = IsTrue,
        False = IsFalse,
        IsNotTrue = IsFalse,
        // UserSearchInteractor restricts non-agents with these where its sibling UserInteractor uses IsFalse / rejects IsTrue.
        IsEqualTo = IsFalse,
        IsNotEqualTo = IsTrue,
        // No restriction: the query builders leave the column unfiltered.
        Unrestricted = 2,
    }
}
