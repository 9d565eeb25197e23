/*
 * An integer filter with implicit conversions from int, int? and List<int>, each producing a
 * MatchAny filter.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class IntFilter : BaseFieldFilter<List<int>, IntMatchType> {
        public static implicit operator IntFilter(int i) {
            return new IntFilter { Type = IntMatchType.MatchAny, Values = [i] };
        }

        /// <summary>
        /// A non-null list is assigned as Values directly. A null list converts to a null filter,
        /// as does a null int? below.
        /// </summary>
        public static implicit operator IntFilter(List<int>? i) {
            return i != null ? new IntFilter { Type = IntMatchType.MatchAny, Values = i } : null;
        }

        public static implicit operator IntFilter(int? i) {
            return i.HasValue ? new IntFilter { Type = IntMatchType.MatchAny, Values = [i.Value] } : null;
        }
    }
}
