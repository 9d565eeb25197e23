/*
 * Input model for creating an issue: dates, free text, custom record fields, optional lookup IDs,
 * four referenced users, asset IDs, user-defined field values and labor time. Every collection and
 * nested object is initialized, but strings are not, so a caller can fill in members without null
 * checks. Nullable IDs and dates stay null unless set.
 */
using System;
using System.Collections.Generic;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Models.Issue.Create 
{
	public class CreateIssue
	{
		public DateTime? SubmittedDate { get; set; }
		public DateTime? TargetDate { get; set; }
		public DateTime? RequiredByDate { get; set; }
		public string Description { get; set; }
		public string Subject { get; set; }
		public string Note { get; set; }
		public string AutoAssignType { get; set; }

		public string CustomRecordField1 { get; set; }
		public string CustomRecordField2 { get; set; }
		public string CustomRecordField3 { get; set; }
		public string CustomRecordField4 { get; set; }
		public string CustomRecordField5 { get; set; }

		public bool ShouldSuppressEmailNotifications { get; set; }
		public DateTime? NextActionedToDate { get; set; }
		public DateTime? AssignedDate { get; set; }

		public int? LocationIid { get; set; }
		public int? ClassIid { get; set; }
		public int? ConfigItemIid { get; set; }
		public int? SubStatusIid { get; set; }
		/// <summary>
		/// IssueTypeIid is the only non-nullable lookup ID here, so when it is not set it defaults
		/// to 0 rather than null.
		/// </summary>
		public int IssueTypeIid { get; set; }
		public int? SubType1Iid { get; set; }
		public int? SubType2Iid { get; set; }
		public int? SubType3Iid { get; set; }
		public int? SubType4Iid { get; set; }
		public int? OrganizationIid { get; set; }
		public int? ProjectIid { get; set; }
		public int? PriorityIid { get; set; }
		public int? SolutionIid { get; set; }
		public int? ResponsibleDepartmentIid { get; set; }
		public int? SeverityIid { get; set; }
		public int? CauseIid { get; set; }
		
		
		/// <summary>
		/// Each referenced user starts as an empty instance rather than null, so an unset user is
		/// an empty object, not a missing one.
		/// </summary>
		public ReferencedUser RequestingUser { get; set; } = new ReferencedUser();
		public ReferencedUser SubmittedBy { get; set; } = new ReferencedUser();
		public ReferencedUser NextActionedTo { get; set; } = new ReferencedUser();
		public ReferencedUser AssignedTo { get; set; } = new ReferencedUser();
        

        public IEnumerable<int> AssetIids { get; set; } = new List<int>();
		public CreateUdfIssueData Udfs { get; set; } = new CreateUdfIssueData();
		public LaborTime LaborTime { get; set; } = new LaborTime();
	}

	
}
