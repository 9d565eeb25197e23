/*
 * Holds one issue task's ordering, completion date and assignee alongside the issue's open flag,
 * MinimumDependencyOrder and an availability flag.
 */
using System;

namespace Obverel.Domain.Models.Issue.Tasks
{
    public class TaskAvailability
    {
        public bool IsOpen { get; set; }
        public int IssueNbr { get; set; }
        public int IssuesTasksID { get; set; }
        /// <summary>
        /// This is an int here, while MinimumDependencyOrder and DependencyOrder on the other task
        /// types are doubles.
        /// </summary>
        public int DependencyOrder { get; set; }
        public int DisplayOrder { get; set; }
        public DateTime? CompletedDate { get; set; }
        public string TextTask { get; set; }
        public int? AssignedToIid { get; set; }
        public double MinimumDependencyOrder { get; set; }
        public bool IsTaskAvailable { get; set; }
    }
}
