/*
 * Holds the query criteria for substatus history rows, with one typed field filter per column. The
 * columns match ViewSubstatusHistory's properties one for one, and AdvancedFilter takes this class
 * as its own type argument.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public class IssueSubstatusHistoryFilter : AdvancedFilter<IssueSubstatusHistoryFilter>
    {
        public IntFilter Id { get; set; }
        public IntFilter IssueIid { get; set; }
        public IntFilter SubstatusIid { get; set; }
        public StringFilter SubstatusName { get; set; }
        public BooleanFilter ShouldPause { get; set; }
        /// <summary>
        /// Duration can be filtered in whole minutes as an int, or in hours and days as floats.
        /// </summary>
        public IntFilter DurationMinutes { get; set; }
        public FloatFilter DurationHours { get; set; }
        public FloatFilter DurationDays { get; set; }
        public StringFilter ModifiedById { get; set; }
        public DateFilter ModifiedDate { get; set; }
    }
}
