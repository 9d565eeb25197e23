/*
 * Holds a compact issue record of ids, flags and an activity date. Nullable ids mark links that
 * may be empty, while SubmittedByIid and EnteredByIid default to zero.
 */
using System;

namespace Obverel.Domain.Models.Issue
{
    public class BasicIssue
    {
        public int IssueNumber { get; set; }
        public int? Substatus { get; set; }
        public int? NextActionedToIid { get; set; }
        public int? AssignedToIid { get; set; }
        public int? IssueTypeId { get; set; }
        public bool IsOpen { get; set; }
        public int? OrganizationId { get; set; }
        public int SubmittedByIid { get; set; }
        public int EnteredByIid { get; set; }
        public int? ClassID { get; set; }
        public int? LocationIid { get; set; }
        /// <summary>
        /// Unlike the other members, ActivityDate is a public field rather than a property.
        /// </summary>
        public DateTime? ActivityDate;
    }
}
