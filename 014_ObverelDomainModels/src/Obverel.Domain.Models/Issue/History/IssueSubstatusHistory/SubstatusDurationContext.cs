/*
 * Holds one substatus history row's start and end dates together with the owning issue's open flag
 * and close date.
 */
using System;

namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public class SubstatusDurationContext
    {
        public int Id { get; set; }
        public int IssueIid { get; set; }
        public bool IsOpen { get; set; }
        /// <summary>
        /// This date is non-nullable, so it reads DateTime.MinValue when never set; IsOpen carries
        /// the open state separately.
        /// </summary>
        public DateTime IssueClosedDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
