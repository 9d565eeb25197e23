/*
 * Filters a set of referenced entities with a CollectionMatchType mode plus an optional integer
 * Iid criterion.
 */
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters;

namespace Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters
{
    public class ReferencedEntityIntIdCollectionFilter {
        public CollectionMatchType Type { get; set; }

        public IntFilter? Iid { get; set; } = null;
    }
}
