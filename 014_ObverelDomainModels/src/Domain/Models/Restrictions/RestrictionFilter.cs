/*
 * Selects restrictions for one entity by its type and a text criterion on its id.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Restrictions
{
    public class RestrictionFilter : FilterBase<RestrictionSortOptions>
    {
        /// <summary>
        /// A plain enum rather than a field filter, so it always holds a value and is the enum's
        /// zero value when not set.
        /// </summary>
        public RestrictedEntityType EntityType { get; set; }
        public StringFilter EntityId { get; set; }
    }
}
