/*
 * Pairs IssueLineItemFilter with IssueLineItemSortOptions through AdvancedRootFilter and adds no
 * members of its own.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Billing;

public class IssueLineItemRootFilter : AdvancedRootFilter<IssueLineItemFilter, IssueLineItemSortOptions>
{
}
