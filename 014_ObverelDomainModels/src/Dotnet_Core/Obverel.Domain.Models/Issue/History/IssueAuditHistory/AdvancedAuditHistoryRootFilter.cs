/*
 * Binds the audit history filter to its sort options through AdvancedRootFilter and adds no
 * members.
 */
using Iid = System.Int32;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class AdvancedAuditHistoryRootFilter : AdvancedRootFilter<AdvancedAuditHistoryFilter, AdvancedAuditHistorySortOptions>
	{
	}
}
