/*
 * Holds optional values for a new issue. Each nullable property starts as null and each flag
 * starts as false, so an unset value is distinct from a supplied one.
 */
using System;

namespace Obverel.Domain.Business.IssueHub
{
    public class NewIssueValues
    {
        public DateTime? RequiredByDate { get; set; } = null;
        public DateTime? TargetDate { get; set; } = null;
        public int? ClassId { get; set; } = null;
        public int? PriorityId { get; set; } = null;
        /// <summary>
        /// The two close flags are separate booleans; nothing here makes one imply the other.
        /// </summary>
        public bool ShouldCloseIssue { get; set; } = false;

        public bool ShouldCloseAsDuplicate { get; set; } = false;

        public int? ParentIssueNumber { get; set; } = null;

        public int? AssociatedIssuesFieldId { get; set; } = null;
        public int? SubStatusId { get; set; } = null;
        public int? NextActionedToIid { get; set; } = null;
        public int? AssignedToIid { get; set; } = null;
    }
}
