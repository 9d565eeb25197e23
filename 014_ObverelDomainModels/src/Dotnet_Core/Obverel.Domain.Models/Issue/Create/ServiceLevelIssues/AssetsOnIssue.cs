using Iid = System.Int32;

namespace Obverel.Domain.Models.Issue.Create.ServiceLevelIssues 
{
	public class AssetsOnIssue
	{
		/// <summary>
		/// The Issue Internal ID, the reference to the parent record
		/// </summary>
		public Iid IssueIid { get; set; }
		/// <summary>
		/// SubmitterID and AssignedTo are string user IDs, not internal Iids like IssueIid.
		/// </summary>
		public string SubmitterID { get; set; }
		public string AssignedTo { get; set; }
		/// <summary>
		/// Count of assets attached to the issue
		/// </summary>
		public int AssetCount { get; set; }
	}
}
