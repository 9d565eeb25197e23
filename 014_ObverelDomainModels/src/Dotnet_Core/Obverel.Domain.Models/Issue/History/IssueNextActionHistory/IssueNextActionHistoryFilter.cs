/*
 * Filter for next-action history records, with one typed field filter per column. It has the same
 * shape as the assignment history filter, minus AutoAssignType.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue.History.IssueNextActionHistory 
{
	public class IssueNextActionHistoryFilter : AdvancedFilter<IssueNextActionHistoryFilter>
	{
		public IntFilter Id { get; set; }
		public IntFilter IssueIid { get; set; }
		public StringFilter AssignedToId { get; set; }
		public DateFilter AssignedDate { get; set; }
		public StringFilter AssignedById { get; set; }
	}
}
