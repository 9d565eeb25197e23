/*
 * A filter over a list of enum values that can report them either as integers or as display text
 * taken from Description attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public class EnumFilter<T> : BaseFieldFilter<List<T>, EnumMatchType> where T : System.Enum {
        /// <summary>
        /// Assigning a single enum value yields a MatchAny filter with a one-element list.
        /// </summary>
        public static implicit operator EnumFilter<T>(T value) {
            return new EnumFilter<T> { Type = EnumMatchType.MatchAny, Values = [value] };
        }

        public IEnumerable<int> GetIntegerValues() {
            // Parses each value's name back into T and unboxes it with Cast<int>. T therefore
            // needs int as its underlying type, or enumerating the result throws
            // InvalidCastException.
            return Values.Select(v => System.Enum.Parse(typeof(T), v.ToString())).Cast<int>();  
        } 
        
        public IEnumerable<string> GetTextValues() {
            return Values.Select(v =>
            {
                // A value with no named member falls back to ToString, for example "7". GetField
                // then finds no field, so the output is "7".
                var name = System.Enum.GetName(typeof(T), v) ?? v.ToString();
                var field = typeof(T).GetField(name);
                var attr = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
                // Uses the first Description attribute's text if there is one, otherwise the
                // member name.
                return (attr as DescriptionAttribute)?.Description ?? name;
            }
            );  
        } 
    }
}
