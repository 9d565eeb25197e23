/*
 * Shapes one row of the issue hub list. A row holds the issue number, status, display names,
 * dates, sub-types, special functions, hours, a bundle of indicators and the issue's user-defined
 * field values. IssueHubIssueSort names the column and direction to order rows by, with extra ids
 * for a user-defined field. IssueUdfData carries one field's value in a slot per value kind, next
 * to the field id, its type and a list order.
 */
using Obverel.Domain.Models.UserDefinedFields;
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue
{
    public class IssueHubIssueListItem
    {
        public int IssueNumber { get; set; }

        /// <summary>
        /// Counts and flags for the row are grouped in one IssueIndicators object; it is not
        /// created here, so it stays null until assigned.
        /// </summary>
        public IssueIndicators Indicators { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Submitted and activity dates are non-nullable, so every row carries them (default
        /// DateTime if never set), unlike the nullable dates further down.
        /// </summary>
        public DateTime SubmittedDate { get; set; }

        public string SubmittedByName { get; set; }

        public string OrganizationName { get; set; }

        public string AssignedToName { get; set; }

        public string NextActionName { get; set; }

        public string Subject { get; set; }

        public string Priority { get; set; }

        public string Severity { get; set; }

        public string IssueType { get; set; }

        public DateTime ActivityDate { get; set; }

        public string SubStatusName { get; set; }

        public DateTime? RequiredByDate { get; set; }

        public string LocationName { get; set; }

        public string EnteredByName { get; set; }

        public string Cause { get; set; }

        public string Class { get; set; }

        public string ProjectTitle { get; set; }

        public string QuickPickName { get; set; }

        public string SubmissionMethod { get; set; }

        /// <summary>
        /// The first sub-type has no numeric suffix, unlike IssueSubType2 to IssueSubType4 here and
        /// Subtype1 in IssueHubIssueFilter.
        /// </summary>
        public string IssueSubType { get; set; }

        public string IssueSubType2 { get; set; }

        public string IssueSubType3 { get; set; }

        public string IssueSubType4 { get; set; }

        public string SpecialFunction1 { get; set; }

        public string SpecialFunction2 { get; set; }

        public string SpecialFunction3 { get; set; }

        public string SpecialFunction4 { get; set; }

        public string SpecialFunction5 { get; set; }

        public DateTime? AssignedDate { get; set; }

        public DateTime? EnteredDate { get; set; }

        public DateTime? EscalateDate { get; set; }

        /// <summary>
        /// Hours is a double, like the DoubleFilter bounds used for LaborHours in
        /// IssueHubIssueFilter.
        /// </summary>
        public double Hours { get; set; }

        public DateTime? NextActionByDate { get; set; }

        public string ReopenedBy { get; set; }

        public DateTime? ReopenedDate { get; set; }

        public DateTime? TargetDate { get; set; }

        public string AssetName { get; set; }

        public string ResponsibleDepartment { get; set; }

        public List<IssueUdfData> IssueUdfData { get; set; }

        /// <summary>
        /// The constructor creates IssueUdfData, so a row with no user-defined values holds an
        /// empty list, not null.
        /// </summary>
        public IssueHubIssueListItem()
        {
            IssueUdfData = new List<IssueUdfData>();
        }
    }

    public class IssueHubIssueSort
    {
        /// <summary>
        /// Sets all five members at once; the parameterless constructor below leaves the strings
        /// null, the flag false and the ids zero.
        /// </summary>
        public IssueHubIssueSort(string sortField,
            bool isSortFieldUdf,
            int sortFieldId,
            int sortUdfKey,
            string sortDirection)
        {
            SortField = sortField;
            IsSortFieldUdf = isSortFieldUdf;
            SortFieldId = sortFieldId;
            SortUdfKey = sortUdfKey;
            SortDirection = sortDirection;
        }

        public IssueHubIssueSort()
        {
        }

        public string SortField { get; set; }
        public bool IsSortFieldUdf { get; set; }
        public int SortFieldId { get; set; }
        public int SortUdfKey { get; set; }
        /// <summary>
        /// SortDirection is free text; this class does not restrict it to any set of values.
        /// </summary>
        public string SortDirection { get; set; }
    }

    public class IssueIndicators
    {
        /// <summary>
        /// Indicators is a string kept alongside the typed counts and flags below.
        /// </summary>
        public string Indicators { get; set; }
        public int EscalationsCount { get; set; }
        public int AllAttachmentsCount { get; set; }
        public int PublicAttachmentsCount { get; set; }
        public bool IsHalfwayOutOfCompliance { get; set; }
        public bool IsOutOfCompliance { get; set; }
        public bool IsGlobalIssue { get; set; }
        public int ChildIssuesCount { get; set; }
        /// <summary>
        /// Completed and total task counts are kept separately, so a caller can show progress such
        /// as 3 of 5.
        /// </summary>
        public int TasksCompletedCount { get; set; }
        public int TasksTotalCount { get; set; }
        public bool IsClockRunning { get; set; }
        public bool HasBillingLineItems { get; set; }
    }

    public class IssueUdfData
    {
        public int UDFieldsID { get; set; }
        /// <summary>
        /// UDFKeyID is typed as the UserDefinedFieldTypeID enum here, whereas UdfFilter keeps its
        /// UDFKeyId as a plain int.
        /// </summary>
        public UserDefinedFieldTypeID UDFKeyID { get; set; }
        public string ValueString { get; set; }
        public int? ValueList { get; set; }
        public string ValueListString { get; set; }
        /// <summary>
        /// ValueListOrder is a non-nullable double, so it reads 0 when never assigned.
        /// </summary>
        public double ValueListOrder { get; set; }
        public DateTime? ValueDate { get; set; }
        public int? ValueNumber { get; set; }
        public double? ValueDecimal { get; set; }
        public bool? ValueYesNo { get; set; }
        public string ValueMultiSelect { get; set; }
        public string ReferenceNbr { get; set; }
    }
}
