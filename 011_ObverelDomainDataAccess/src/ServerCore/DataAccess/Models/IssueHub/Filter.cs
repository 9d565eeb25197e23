/*
 * Immutable filter on one issue hub tab column or UDF, set once through the constructor and
 * exposed by get-only properties. UdfOrColumnId names the target, and IsUdf says which kind it is.
 * The value slots cover text, a single integer, integer and double ranges, a date range given as
 * text or as start and end dates, and a yes/no flag. Every slot defaults to null, and the
 * constructor sets only the ones the caller passes.
 */
using System;

namespace Obverel.Domain.DataAccess.Models.IssueHub
{
    public class IssueHubFilter
    {
        
        public Guid Id { get; }
        public Guid IssueHubTabId { get; }
        public int UdfOrColumnId { get; }
        public bool IsUdf { get; }
        public string StringValue { get; }
        public int? IntegerValue { get; }
        public double? DoubleStartValue { get; }
        public double? DoubleEndValue { get; }
        public string DateRangeValue { get; }
        public DateTime? StartDateValue { get; }
        public DateTime? EndDateValue { get; }
        public int? IntegerStartValue { get; }
        public int? IntegerEndValue { get; }
        public bool? YesNoValue { get; }

        /// <summary>
        /// Named arguments let a caller skip unused slots; for example, new IssueHubFilter(id,
        /// tabId, 5, false, integerStartValue: 1, integerEndValue: 10) leaves every other value
        /// null.
        /// </summary>
        public IssueHubFilter(
            Guid id,
            Guid issueHubTabId,
            int udfOrColumnId,
            bool isUdf,
            string stringValue = null,
            int? integerValue = null,
            double? doubleStartValue = null,
            double? doubleEndValue = null,
            string dateRangeValue = null,
            DateTime? startDateValue = null,
            DateTime? endDateValue = null,
            int? integerStartValue = null,
            int? integerEndValue = null,
            bool? yesNoValue = null)
        {
            Id = id;
            IssueHubTabId = issueHubTabId;
            UdfOrColumnId = udfOrColumnId;
            IsUdf = isUdf;
            StringValue = stringValue;
            IntegerValue = integerValue;
            DoubleStartValue = doubleStartValue;
            DoubleEndValue = doubleEndValue;
            DateRangeValue = dateRangeValue;
            StartDateValue = startDateValue;
            EndDateValue = endDateValue;
            IntegerStartValue = integerStartValue;
            IntegerEndValue = integerEndValue;
            YesNoValue = yesNoValue;
        }
    }
}
