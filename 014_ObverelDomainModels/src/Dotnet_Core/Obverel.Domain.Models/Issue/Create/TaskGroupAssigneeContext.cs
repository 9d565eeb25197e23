namespace Obverel.Domain.Models.Issue.Create 
{
	/// <summary>
	/// Context data needed for Task Group Assignee Rule evaluation (SubmitterID and AssignedTo user IDs).
	/// </summary>
	public class TaskGroupAssigneeContext
	{
		/// <summary>
		/// Both are string user IDs, not internal Iids, and either may be null.
		/// </summary>
		public string SubmittedByUserId { get; set; }
		public string AssignedToUserId { get; set; }
		public bool ShouldSuppressEmailNotifications { get; set; }
	}
}
