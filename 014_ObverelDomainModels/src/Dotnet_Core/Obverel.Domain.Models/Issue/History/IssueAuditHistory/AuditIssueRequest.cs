/*
 * Snapshot of an issue's auditable values: internal IDs for users and lookups, dates, text fields,
 * five SpecFunc strings and user-defined field values. Unlike CreateIssue, every ID and date is
 * non-nullable. An unset ID therefore reads as 0 and an unset date as DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class AuditIssueRequest
	{
		public int IssueIid { get; set; }
		public int AssignedToIid { get; set; }
		public int NextActionedToIid { get; set; }
		public int SubmittedByIid { get; set; }
		public int CauseIid { get; set; }
		public int ClassIid { get; set; }
		public int ConfigItemIid { get; set; }
		public DateTime ClosedDate { get; set; }
		public int IssueTypeIid { get; set; }
		public int LocationIid { get; set; }
		public int OrganizationIid { get; set; }
		public int PriorityIid { get; set; }
		public int ProjectIid { get; set; }
		public DateTime RequiredByDate { get; set; }
		public int RespDeptIid { get; set; }
		public int SeverityIid { get; set; }
		public int SubstatusIid { get; set; }
		public int SolutionIid { get; set; }
		public string SpecFunc1 { get; set; }
		public string SpecFunc2 { get; set; }
		public string SpecFunc3 { get; set; }
		public string SpecFunc4 { get; set; }
		public string SpecFunc5 { get; set; }
		public string Subject { get; set; }
		/// <summary>
		/// The first subtype is named SubTypeIid, without the 1 used in CreateIssue's SubType1Iid.
		/// </summary>
		public int SubTypeIid { get; set; }
		public int SubType2Iid { get; set; }
		public int SubType3Iid { get; set; }
		public int SubType4Iid { get; set; }
		public DateTime TargetDate { get; set; }
		public DateTime SubmittedDate { get; set; }
		public string Task { get; set; }
		public string Note { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Udfs has no initializer and stays null until assigned.
		/// </summary>
		public IEnumerable<IssueAuditHistoryUdf> Udfs { get; set; }
    }
}
