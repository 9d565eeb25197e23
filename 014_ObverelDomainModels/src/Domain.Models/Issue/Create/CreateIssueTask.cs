using System;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Models.Issue.Create 
{
	/// <summary>
	/// A task to create on an issue. The Yes, No and N/A members form three parallel sets, one per
	/// answer, each with a cancel flag, a task group, a close flag and a substatus. Add to all
	/// three when adding a new outcome.
	/// </summary>
	public class CreateIssueTask
	{
		public int IssueTaskId { get; set; }
		/// <summary>
		/// The issue number to which this task is assigned
		/// </summary>
		public int IssueNumber { get; set; }
		/// <summary>
		/// Id of the task
		/// </summary> 
		public int TaskId { get; set; }
        /// <summary>
        /// User ID of the user who assigned this task
        /// </summary>
        public string AssignedBy { get; set; }
        /// <summary>
        /// Internal ID of the User record for the assigned user
        /// </summary>
        public int AssignedToIid { get; set; }
        /// <summary>
        /// Nullable dates stay null until set, while DisplayOrder and DependencyOrder default to 0.
        /// </summary>
        public DateTime? AssignedDate { get; set; }
		public DateTime? CompletedDate { get; set; }
		public string CompletedBy { get; set; }
		public string TextTask { get; set; }
		public string Note { get; set; }
		public DateTime? DueDate { get; set; }
		public int DisplayOrder { get; set; }
		/// <summary>
		/// This is a double rather than an int, so it can hold a value such as 1.5 between 1 and 2.
		/// </summary>
		public double DependencyOrder { get; set; }
		/// <summary>
		/// The timenote that contains a record of time used to complete the task
		/// </summary>
		public int? TimeNoteId { get; set; }
		public string TaskType { get; set; }
		public TaskResponse Response { get; set; }
		public bool CancelOnYes { get; set; }
		public bool CancelOnNo { get; set; }
		public bool CancelOnNA { get; set; }
		/// <summary>
		/// On Answer YES starts new Task Group with this ID
		/// </summary>
		public int? TaskGroupOnYes { get; set; }
		/// <summary>
		/// On Answer NO starts new Task Group with this ID
		/// </summary>
		public int? TaskGroupOnNo { get; set; }
		/// <summary>
		/// On Answer N/A starts new Task Group with this ID
		/// </summary>
		public int? TaskGroupOnNA { get; set; }
		public bool CloseOnYes { get; set; }
		public bool CloseOnNo { get; set; }
		public bool CloseOnNA { get; set; }
        public int? SubStatusOnYes { get; set; }
		public int? SubStatusOnNo { get; set; }
		public int? SubStatusOnNA { get; set; }
		/// <summary>
		/// This is the string user ID of the assignee. It is separate from the internal
		/// AssignedToIid, and nothing here keeps the two in agreement.
		/// </summary>
		public string AssignedTo { get; set; }
		public bool IsActive { get; set; }
		public string ModifiedBy { get; set; }
		public DateTime? ModifiedDate { get; set; }
	}
}
