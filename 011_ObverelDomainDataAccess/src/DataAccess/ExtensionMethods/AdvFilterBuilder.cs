/*
 * Turns a tree of advanced filters into nested SqlKata where-clauses. Each node applies a
 * caller-supplied simple builder, appends its nested filters, and is wrapped in WHERE NOT when
 * negated. Nesting stops after depth 20.
 */
using Obverel.Domain.Models.Filters;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Domain.DataAccess.ExtensionMethods
{
    internal class AdvFilterBuilder<T> where T : AdvancedFilter<T>
    {
        private const int _maxRecursion = 20;
        private readonly Query _rootQuery;
        /// <summary>
        /// Gets the current query, the filter node and the root query, and returns the query with
        /// that node's own conditions added.
        /// </summary>
        private readonly Func<Query, T, Query, Query> _simpleFilterBuilder;

        public AdvFilterBuilder(Query rootQuery, Func<Query, T, Query, Query> simpleFilterBuilder)
        {
            _rootQuery = rootQuery;
            _simpleFilterBuilder = simpleFilterBuilder;
        }

        public static AdvFilterBuilder<T> Build(Query rootQuery, Func<Query, T, Query, Query> simpleFilterBuilder)
            => new(rootQuery, simpleFilterBuilder);

        public static AdvFilterBuilder<T> Build(Query rootQuery, Func<Query, T, Query> simpleFilterBuilder)
        {
            // Adapts a builder that has no use for the root query by ignoring that argument.
            return new(rootQuery, (subQ, filter, _) => simpleFilterBuilder(subQ, filter));
        }

        public Query AddAdvancedFilter(T filter)
        {
            return AddAdvancedFilter(_rootQuery, 0, filter);
        }

        private Query AddAdvancedFilter(Query query, int recursionLevel, T filter)
        {
            // The root is level 0, so nodes at level 21 or deeper add nothing and the query comes
            // back unchanged.
            if (recursionLevel > _maxRecursion)
            {
                return query;
            }

            return WhereNot(query, filter.NegateAll, q1 =>
            {
                q1 = _simpleFilterBuilder(q1, filter, _rootQuery);
                // Children are added after the node's own clauses, so with IsOr those clauses and
                // every child are joined by OR.
                q1 = AddChildren(q1, recursionLevel, filter.NestedFilters, filter.IsOr);
                return q1;
            });
        }

        private Query WhereNot(Query q, bool isNot, Func<Query, Query> subQ)
        {
            if (!isNot) return subQ(q);
            return q.WhereNot(subQ);
        }

        private Query AddChildren(Query query, int recursionLevel, IEnumerable<T> filters, bool isOr)
        {
            foreach (var f in filters)
            {
                query = query.When(
                    isOr,
                    qOr => qOr.OrWhere(q2 => AddAdvancedFilter(q2, recursionLevel + 1, f)),
                    qAnd => qAnd.Where(q2 => AddAdvancedFilter(q2, recursionLevel + 1, f))
                    );
            }
            return query;
        }
    }
}
