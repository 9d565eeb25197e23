namespace Obverel.Domain.Models.Restrictions;

public enum RestrictionSortOptions
{
    ItemId
}
