using System;
using System.Linq;

namespace Obverel.Domain.Models.Issue.GlobalIssues 
{
	/// <summary>
	/// Request to apply cascade changes from a Global issue to a child issue
	/// </summary>
	public class GlobalIssueCascadeRequest
	{
		/// <summary>
		/// The Global Issue that initiated the cascade
		/// </summary>
		public int GlobalIssueNumber { get; set; }
		
		// Core Fields
		public Optional<int> IssueTypeIid { get; set; }
		/// <summary>
		/// IssueTypeIid wraps a plain int, but these wrap int?, so only these can carry a null
		/// value inside the Optional.
		/// </summary>
		public Optional<int?> SubType1Iid { get; set; }
        public Optional<int?> SubType2Iid { get; set; }
		public Optional<int?> SubType3Iid { get; set; }
		public Optional<int?> SubType4Iid { get; set; }
		public Optional<int?> PriorityIid { get; set; }
		public Optional<int?> SubstatusIid { get; set; }
		public Optional<int?> AssignedToIid { get; set; }
		public Optional<int?> NextActionIid { get; set; }
		/// <summary>
		/// Note to be added to the child issue based on settings
		/// </summary>
		public Optional<Obverel.Domain.Models.Notes.Note> Note { get; set; }
		public Optional<bool> ShouldClose { get; set; }
	}

	/// <summary>
	/// Response containing the result of cascade changes to apply to a child issue
	/// </summary>
	public class GlobalIssueCascadeResponse
	{
		/// <summary>
		/// The child issue to which cascaded changes were applied
		/// </summary>
		public int ChildIssueNumber { get; set; }
		
		// Assigned To Fields
		public int? OldAssignedToIid { get; set; }
		/// <summary>
		/// Each Old/New pair holds a field's value before and after the cascade, and both sides are
		/// nullable.
		/// </summary>
		public int? NewAssignedToIid { get; set; }
		public DateTime? AssignedDate { get; set; }
		
		// Next Actioned To Fields
		public int? OldNextActionedToIid { get; set; }
		/// <summary>
		/// The request's NextActionIid maps to these NextActionedTo members.
		/// </summary>
		public int? NewNextActionedToIid { get; set; }
		public DateTime? NextActionByDate { get; set; }
		
		// Issue Type Fields
		public int? OldIssueTypeId { get; set; }
		/// <summary>
		/// These members use "Id" names where the request uses "Iid" names, so match them by field,
		/// not by name.
		/// </summary>
		public int? NewIssueTypeId { get; set; }
		
		// Substatus Fields
		public int? OldSubstatusId { get; set; }
		public int? NewSubstatusId { get; set; }
		
		// Priority Fields
		public int? OldPriorityId { get; set; }
		public int? NewPriorityId { get; set; }
		
		// Email Suppression
		/// <summary>
		/// Indicates whether email notifications should be suppressed when cascading
		/// </summary>
		public bool ShouldSuppressEmailNotifications { get; set; }
	}
}
