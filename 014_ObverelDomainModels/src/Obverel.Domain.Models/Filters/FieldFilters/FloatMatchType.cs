/*
 * Numeric comparison modes numbered 0 to 5 in declaration order.
 */
namespace Obverel.Domain.Models.Filters.FieldFilters
{
    public enum FloatMatchType
    {
        MatchAny,
        RangeInclusive,
        LessThan,
        GreaterThan,
        LessThanOrEqual,
        GreaterThanOrEqual,

        // Names the other parts use for this enum.
        List = MatchAny,
        /// <summary>
        /// The names below reuse those values, so Range equals RangeInclusive (1) and both parse to
        /// the same value.
        /// </summary>
        Range = RangeInclusive,
        Less = LessThan,
        Greater = GreaterThan,
        LessOrEqual = LessThanOrEqual,
        GreaterOrEqual = GreaterThanOrEqual,
    }
}
