/*
 * Read model of one audit history entry, with old and new values as strings. Iid is a read-only
 * alias of Id, and the modifier is a referenced entity rather than a bare ID.
 */
using Iid = System.Int32;
using Obverel.Domain;
using System;

namespace Obverel.Domain.Models.Issue.History.IssueAuditHistory 
{
	public class ViewAuditHistory
	{
		public Iid Iid => Id;

		public Iid Id { get; set; }
		public Iid IssueIid { get; set; }
		public string Type { get; set; }
		public string OldValue { get; set; }
		public string NewValue { get; set; }
		public ReferencedEntityStringId ModifiedByUser { get; set; }
		public DateTime ModifiedDate { get; set; }
	}
}
