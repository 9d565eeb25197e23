/*
 * Pairs PriorityFilter with PrioritySortOptions through AdvancedRootFilter and adds no members.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Priorities;

public class PriorityRootFilter : AdvancedRootFilter<PriorityFilter, PrioritySortOptions>
{ }
