/*
 * Helpers that collapse (Start, End) ranges into non-overlapping ones. MergeOverlapping sorts by
 * Start and hands off to SortedMergeOverlapping. That method walks the sequence once, widening a
 * running interval with MergeWith while Overlaps holds and emitting it when a gap appears.
 */
using System.Collections;
using System.Linq.Expressions;

namespace Obverel.Domain.Business.Issues
{
    public static class IntervalExtensions
    {
        /// <summary>
        /// Endpoints are inclusive, so ranges that only touch still overlap. Ordering by the
        /// earlier start means only one end needs checking. Example: (9:00, 10:00) and (10:00,
        /// 11:00) overlap because 10:00 &gt;= 10:00.
        /// </summary>
        public static bool Overlaps(
            this (DateTime Start, DateTime End) interval1,
            (DateTime Start, DateTime End) interval2
        ) => interval1.Start <= interval2.Start
            ? interval1.End >= interval2.Start
            : interval2.End >= interval1.Start;

        /// <summary>
        /// Spans from the earlier start to the later end without checking overlap, so two disjoint
        /// intervals would also absorb the gap between them.
        /// </summary>
        public static (DateTime Start, DateTime End) MergeWith(
            this (DateTime Start, DateTime End) interval1,
            (DateTime Start, DateTime End) interval2
        ) => (
            new DateTime(Math.Min(interval1.Start.Ticks, interval2.Start.Ticks)),
            new DateTime(Math.Max(interval1.End.Ticks, interval2.End.Ticks))
        );

        public static IEnumerable<(DateTime Start, DateTime End)> MergeOverlapping(
            this IEnumerable<(DateTime Start, DateTime End)> source
        ) => source
            .OrderBy(i => i.Start)
            .SortedMergeOverlapping();

        /// <summary>
        /// Expects input already sorted by Start, because an emitted interval is never revisited.
        /// Empty input yields nothing.
        /// </summary>
        public static IEnumerable<(DateTime Start, DateTime End)> SortedMergeOverlapping(
            this IEnumerable<(DateTime Start, DateTime End)> source
        )
        {
            using var enumerator = source.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                yield break;
            }

            var currentInterval = enumerator.Current;

            while (enumerator.MoveNext())
            {
                var nextInterval = enumerator.Current;
                // Example: (1,3), (2,5), (7,8) yields (1,5) and then (7,8).
                if (!currentInterval.Overlaps(nextInterval))
                {
                    yield return currentInterval;
                    currentInterval = nextInterval;
                }
                else
                {
                    currentInterval = currentInterval.MergeWith(nextInterval);
                }
            }

            yield return currentInterval;
        }
    }
}
