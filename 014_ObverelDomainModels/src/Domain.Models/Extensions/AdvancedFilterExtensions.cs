/*
 * Tests a predicate against a filter and, recursively, against its nested filters, stopping at a
 * depth limit.
 */
using System;
using System.Linq;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Extensions;

public static class AdvancedFilterExtensions {
    public static bool DoesFilterOrNestedFilterMeetCriteria<TAdvancedFilter>(
        this TAdvancedFilter filter,
        Func<TAdvancedFilter, bool> criteriaPredicate,
        int depthLimit = 20) where TAdvancedFilter : AdvancedFilter<TAdvancedFilter> {
        // Each level down lowers depthLimit by one. With the default of 20, the root and nineteen
        // levels below it are checked, and anything deeper counts as false.
        if(depthLimit <= 0){ return false; }       
        return criteriaPredicate(filter) || 
               filter.NestedFilters.Any(f => f.DoesFilterOrNestedFilterMeetCriteria(criteriaPredicate, depthLimit - 1));
    }
}
