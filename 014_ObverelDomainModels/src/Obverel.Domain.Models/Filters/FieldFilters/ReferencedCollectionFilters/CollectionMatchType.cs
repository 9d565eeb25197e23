/*
 * Collection match modes numbered 0 to 2; AllMatching is the default.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters
{
    public enum CollectionMatchType
    {
        AllMatching,
        AtLeastOneMatching,
        OnlyMatching
    }
}
