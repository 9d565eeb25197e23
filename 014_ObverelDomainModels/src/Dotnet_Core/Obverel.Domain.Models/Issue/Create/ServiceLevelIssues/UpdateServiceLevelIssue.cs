using System;
using Iid = System.Int32;

namespace Obverel.Domain.Models.Issue.Create.ServiceLevelIssues 
{
	public class UpdateServiceLevelIssue
	{
		public Iid IssueIid { get; set; }
		/// <summary>
		/// SeverityIid is a plain int and cannot be left unset, while ResponseTime can be null.
		/// </summary>
		public Iid SeverityIid { get; set; }
		public DateTime? ResponseTime { get; set; }
		/// <summary>
		/// Indicates whether or not an issue was resolved on first call
		/// </summary>
		public bool FirstCallResolution { get; set; }
	}
}
