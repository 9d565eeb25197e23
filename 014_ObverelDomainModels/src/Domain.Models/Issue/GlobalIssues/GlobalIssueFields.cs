/*
 * Plain data holder for an issue's internal ID and its type, subtype, priority, substatus, user,
 * severity and first-call values. Nullable members may be absent, while the rest always carry a
 * value.
 */
namespace Obverel.Domain.Models.Issue.GlobalIssues 
{
	public class GlobalIssueFields
	{
		public int IssueIid { get; set; }
		public int IssueTypeIid { get; set; }
		public int? SubType1Iid { get; set; }
		public int? SubType2Iid { get; set; }
		public int? SubType3Iid { get; set; }
		public int? SubType4Iid { get; set; }
		public int? PriorityIid { get; set; }
		public int? SubstatusIid { get; set; }
		public int SubmittedByIid { get; set; }
		public int? AssignedToIid { get; set; }
		public int? NextActionIid { get; set; }
		public int? SeverityIid { get; set; }
		public bool IsFirstCallResolution { get; set; }
	}
}
