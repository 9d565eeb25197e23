/*
 * Read model of an issue's current auditable values, giving each lookup both its internal ID and
 * its display text. It carries the same ID, date and text members as AuditIssueRequest except
 * IssueIid, and adds display values plus IsFirstCallResolution and FirstResponseTime. All IDs and
 * dates are non-nullable, so missing values read as 0 or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class ViewAuditableFields
	{
		/// <summary>
		/// Each person appears three ways: internal ID, user ID string and display name.
		/// </summary>
		public int AssignedToIid { get; set; }
		public string AssignedToId { get; set; }
		public string AssignedToName { get; set; }
		public int NextActionedToIid { get; set; }
		public string NextActionedToId { get; set; }
		public string NextActionedToName { get; set; }
		public int SubmittedByIid { get; set; }
		public string SubmittedById { get; set; }
		public string SubmittedByName { get; set; }
		/// <summary>
		/// Substatus has both a display value and a string ID, besides its internal ID.
		/// </summary>
		public int SubstatusIid { get; set; }
		public string Substatus { get; set; }
		public string SubstatusId { get; set; }
		public int CauseIid { get; set; }
		public string Cause { get; set; }
		public int ClassIid { get; set; }
		public string Class { get; set; }
		public int ConfigItemIid { get; set; }
		public string ConfigItem { get; set; }
		public DateTime ClosedDate { get; set; }
		public int IssueTypeIid { get; set; }
		public string IssueType { get; set; }
		public int LocationIid { get; set; }
		/// <summary>
		/// Location has both an ID string and a name; project likewise has a code and a title.
		/// </summary>
		public string LocationID { get; set; }
		public string LocationName { get; set; }
		public int OrganizationIid { get; set; }
		public string Organization { get; set; }
		public int PriorityIid { get; set; }
		public string Priority { get; set; }
		public int ProjectIid { get; set; }
		public string ProjectCode { get; set; }
		public string ProjectTitle { get; set; }
		public DateTime RequiredByDate { get; set; }
		public int RespDeptIid { get; set; }
		public string RespDept { get; set; }
		public int SeverityIid { get; set; }
		public string Severity { get; set; }
		public int SolutionIid { get; set; }
		public string Solution { get; set; }
		public bool IsFirstCallResolution { get; set; }
		public string SpecFunc1 { get; set; }
		public string SpecFunc2 { get; set; }
		public string SpecFunc3 { get; set; }
		public string SpecFunc4 { get; set; }
		public string SpecFunc5 { get; set; }
		public DateTime FirstResponseTime { get; set; }
		public string Subject { get; set; }
		public int SubTypeIid { get; set; }
		public string SubType { get; set; }
		public int SubType2Iid { get; set; }
		public string SubType2 { get; set; }
		public int SubType3Iid { get; set; }
		public string SubType3 { get; set; }
		public int SubType4Iid { get; set; }
		public string SubType4 { get; set; }
		public DateTime SubmittedDate { get; set; }
		public DateTime TargetDate { get; set; }
		public string Task { get; set; }
		public string Note { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// Udfs has no initializer and stays null until assigned.
		/// </summary>
		public IEnumerable<IssueAuditHistoryUdf> Udfs { get; set; }
    }
}
