/*
 * Filter for audit history records, with one typed field filter per column; the modifier can be
 * matched by string and by internal ID. It names itself as the type argument of AdvancedFilter.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class AdvancedAuditHistoryFilter : AdvancedFilter<AdvancedAuditHistoryFilter>
	{
		public IntFilter Id { get; set; }
		public IntFilter IssueIid { get; set; }
		public StringFilter Type { get; set; }
		public StringFilter OldValue { get; set; }
		public StringFilter NewValue { get; set; }
		public StringFilter ModifiedBy { get; set; }
		public IntFilter ModifiedByUserIid { get; set; }
		public DateFilter ModifiedDate { get; set; }
	}
}
