/*
 * Records a substatus change on an issue, with who made it and an optional start and end of the
 * period.
 */
using System;

namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public class SubstatusHistory
    {
        public int IssueIid { get; set; }
        public int? SubstatusIid { get; set; }
        public string ModifiedById { get; set; }
        public DateTime? ModifiedStartDate { get; set; }
        public DateTime? ModifiedEndDate { get; set; }
    }
}
