/*
 * A filter over double values; assigning a single double produces a MatchAny filter with that one
 * value.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class FloatFilter : BaseFieldFilter<List<double>, FloatMatchType>
    {
        public static implicit operator FloatFilter(double f) {
            return new FloatFilter { Type = FloatMatchType.MatchAny, Values = [f] };
        }
    }
}
