/*
 * Read model of one substatus history row, giving its duration in minutes, hours and days side by
 * side.
 */
using System;

namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public class ViewSubstatusHistory
    {
        /// <summary>
        /// Iid has no setter and always returns Id, so assign Id to change both.
        /// </summary>
        public int Iid => Id;
        public int Id { get; set; }
        public int IssueIid { get; set; }
        public int SubstatusIid { get; set; }
        public string SubstatusName { get; set; }
        public bool ShouldPause { get; set; }
        public int DurationMinutes { get; set; }
        public double DurationHours { get; set; }
        public double DurationDays { get; set; }
        public string ModifiedById { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
