/*
 * Carries the data for recording who assigned an issue's next action, to whom, and when.
 */
using System;

namespace Obverel.Domain.Models.Issue.History.IssueNextActionHistory
{
    public class CreateNextActionHistory
    {
        public int IssueIid { get; set; }
        public string AssignedToId { get; set; }
        public DateTime? AssignedDate { get; set; }
        public string AssignedById { get; set; }
    }
}
