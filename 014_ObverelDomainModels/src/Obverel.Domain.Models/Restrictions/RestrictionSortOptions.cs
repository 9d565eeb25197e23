namespace Obverel.Domain.Models.Restrictions;

public enum RestrictionSortOptions
{
    /// <summary>
    /// Restriction shares this value, so a switch cannot list both as separate cases.
    /// </summary>
    ItemId,

    // Names the other parts use for this enum.
    // GetRestrictionsInteractor sorts by it; the restrictions query has no column of that name.
    Restriction = ItemId,
}
