namespace Obverel.Domain.Models.Restrictions;

public enum RestrictionSortOptions
{
    ItemId,

    // Names the other parts use for this enum.
    Restriction,
}
