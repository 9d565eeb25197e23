/*
 * Input for recording one assignment of an issue: who was assigned, by whom, when, and with which
 * auto-assign type.
 */
using System;

namespace Obverel.Domain.Models.Issue.History.IssueAssignmentHistory 
{
    public class CreateAssignmentHistory
    {
        public int IssueIid { get; set; }
		public string AssignedToId { get; set; }
		public DateTime? AssignedDate { get; set; }
		public string AssignedById { get; set; }
		public string AutoAssignType { get; set; }
    }
}
