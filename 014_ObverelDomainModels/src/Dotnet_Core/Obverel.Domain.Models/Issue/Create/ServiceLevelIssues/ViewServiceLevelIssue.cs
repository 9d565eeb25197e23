/*
 * Read model of a service-level record with its own Iid. AgreementIid and ResponseTime are
 * non-nullable here, unlike in the create and update models.
 */
using Iid = System.Int32;
using System;

namespace Obverel.Domain.Models.Issue.Create.ServiceLevelIssues 
{
	public class ViewServiceLevelIssue
	{
		public Iid Iid { get; set; }
		public Iid IssueIid { get; set; }
		public Iid AgreementIid { get; set; }
		public Iid SeverityIid { get; set; }
		public DateTime ResponseTime { get; set; }
		public bool FirstCallResolution { get; set; }
		public DateTime SubmittedDate { get; set; }
	}
}
