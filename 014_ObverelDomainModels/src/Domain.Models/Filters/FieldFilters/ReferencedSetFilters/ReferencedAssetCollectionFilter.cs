/*
 * A collection filter on referenced entities by integer Iid, with an added optional Name
 * criterion.
 */
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters;

namespace Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters
{
    public class ReferencedAssetCollectionFilter : ReferencedEntityIntIdCollectionFilter{
        public StringFilter? Name { get; set; } = null;
    }
}
