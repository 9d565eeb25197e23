/*
 * A string filter with factory methods for a single Contains match and for MatchAny over several
 * values.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class StringFilter : BaseFieldFilter<List<string>, StringMatchType> {
        public static StringFilter Contains(string value) {
            return new StringFilter {Values = [value], Type = StringMatchType.Contains};
        }

        /// <summary>
        /// The params array is copied into a new list, so later changes to the array do not reach
        /// the filter. The List overload below assigns the caller's list directly.
        /// </summary>
        public static StringFilter MatchAny(params string[] value) {
            return new StringFilter {Values = value.ToList(), Type = StringMatchType.MatchAny};
        }
        
        public static StringFilter MatchAny(List<string> values) {
            return new StringFilter {Values = values, Type = StringMatchType.MatchAny};
        }
    }
}
