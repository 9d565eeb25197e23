/*
 * Filter for issue types, with one field filter per column matched to its type: integer, string,
 * float for DisplayOrder, date and boolean. It also covers the creation and modification audit
 * columns.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Iid = System.Int32;

namespace Obverel.Domain.Models.IssueTypes 
{
	public class IssueTypeFilter : AdvancedFilter<IssueTypeFilter>
	{
		public IntFilter Iid { get; set; }
		public StringFilter Name { get; set; }
		public FloatFilter DisplayOrder { get; set; }
		public IntFilter IssueFormIid { get; set; }
		public IntFilter CreatedByUserIid { get; set; }
		public DateFilter CreatedDate { get; set; }
		public DateFilter ModifiedDate { get; set; }
		public IntFilter ModifiedByUserIid { get; set; }
		public BooleanFilter IsActive { get; set; }
		public BooleanFilter TooltipIsAgentOnly { get; set; }
	}
}
