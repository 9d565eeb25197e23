/*
 * Describes the filters of the issue hub list. Most are plain text values such as names and
 * titles, and labor hours and dates are start/end ranges. Each range object and the UDF dictionary
 * is created on construction, so a fresh filter has no null ranges and an empty UDF map. A
 * UdfFilter names one user-defined field by its two ids. It carries one slot for each kind of
 * value: text, date range, number range, integer range or yes/no.
 */
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue
{
    public class IssueHubIssueFilter
    {
        /// <summary>
        /// Nullable, so an unset issue number stays distinct from zero.
        /// </summary>
        public int? IssueNumber { get; set; }
        public string SubmittedBy { get; set; }
        public string OrganizationName { get; set; }
        public string LocationName { get; set; }
        public string AssignedTo { get; set; }
        public string NextActionBy { get; set; }
        public string Subject { get; set; }
        public string Priority { get; set; }
        public string Severity { get; set; }
        public string IssueType { get; set; }
        public string SubStatusName { get; set; }
        public string AssetName { get; set; }
        public string Cause { get; set; }
        public string Class { get; set; }
        public string EnteredBy { get; set; }
        public string ProjectTitle { get; set; }
        public string QuickPickName { get; set; }
        public string ReopenedBy { get; set; }
        public string SubmissionMethod { get; set; }
        public string Subtype1 { get; set; }
        public string Subtype2 { get; set; }
        public string Subtype3 { get; set; }
        public string Subtype4 { get; set; }
        public string SpecialFunction1 { get; set; }
        public string SpecialFunction2 { get; set; }
        public string SpecialFunction3 { get; set; }
        public string SpecialFunction4 { get; set; }
        public string SpecialFunction5 { get; set; }
        public string ResponsibleDepartment { get; set; }

        /// <summary>
        /// Each range is created inline; leaving both Start and End null gives a range object with
        /// no bounds set rather than a null reference.
        /// </summary>
        public DoubleFilter LaborHours { get; set; } = new DoubleFilter();
        public IssueHubDateFilter SubmittedDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter ActivityDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter RequiredByDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter AssignedDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter EnteredDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter EscalateDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter NextActionDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter ReopenedDate { get; set; } = new IssueHubDateFilter();
        public IssueHubDateFilter TargetDate { get; set; } = new IssueHubDateFilter();
        public Dictionary<string, UdfFilter> UdfFilters { get; set; }

        public IssueHubIssueFilter()
        {
            // Set in the constructor, so UdfFilters starts empty rather than null; adding a second
            // entry under an existing key with Add throws, while the indexer replaces it.
            UdfFilters = new Dictionary<string, UdfFilter>();
        }
    }

    public class DoubleFilter
    {
        public double? Start { get; set; }
        public double? End { get; set; }
    }

    /// <summary>
    /// Holds both a named range and explicit Start and End bounds; this class does not decide
    /// between them.
    /// </summary>
    public class IssueHubDateFilter
    {
        /// <summary>
        /// The name of the predefined range filter (today, yesterday, etc)
        /// </summary>
        public string RangeName { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    public class IntegerRangeFilter
    {
        public int? Start { get; set; }
        public int? End { get; set; }
    }

    public class UdfFilter
    {
        public int UdFieldsId { get; set; }
        public int UDFKeyId { get; set; }
        public string StringFilter { get; set; }
        public IssueHubDateFilter DateFilter { get; set; }
        public DoubleFilter DoubleFilter { get; set; }
        public IntegerRangeFilter IntegerRangeFilter { get; set; }
        /// <summary>
        /// Nullable bool, so the yes/no filter has three states: true, false or not set.
        /// </summary>
        public bool? YesNoFilter { get; set; }
    }
}
