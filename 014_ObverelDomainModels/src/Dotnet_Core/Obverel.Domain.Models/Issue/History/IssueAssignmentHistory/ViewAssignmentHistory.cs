/*
 * Read model of one assignment history entry. Iid is a read-only alias of Id, so setting Id
 * changes both.
 */
using System;
using Iid = System.Int32;

namespace Obverel.Domain.Models.Issue.History.IssueAssignmentHistory 
{
	public class ViewAssignmentHistory
	{
		public Iid Iid => Id;

		public Iid Id { get; set; }
		public Iid IssueIid { get; set; }
		public string AssignedToId { get; set; }
		public DateTime AssignedDate { get; set; }
		public string AssignedById { get; set; }
		public string AutoAssignType { get; set; }
	}
}
