/*
 * Pairs a substatus history row's id with a new duration in whole minutes.
 */
namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public class UpdateSubstatusDurationMinutes
    {
        public int HistoryId { get; set; }
        public int DurationMinutes { get; set; }
    }
}
