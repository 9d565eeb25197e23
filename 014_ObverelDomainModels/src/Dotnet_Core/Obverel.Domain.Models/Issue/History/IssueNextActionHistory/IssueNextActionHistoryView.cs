/*
 * Read model of one next-action history entry. Iid is a read-only alias of Id.
 */
using System;
using Iid = System.Int32;

namespace Obverel.Domain.Models.Issue.History.IssueNextActionHistory 
{
	public class ViewNextActionHistory
	{
		public Iid Iid => Id;

		public Iid Id { get; set; }
		public Iid IssueIid { get; set; }
		public string AssignedToId { get; set; }
		public DateTime AssignedDate { get; set; }
		public string AssignedById { get; set; }
	}
}
