/*
 * Substatus history sortable columns numbered 0 to 9; the three Duration members are separate sort
 * keys.
 */
namespace Obverel.Domain.Models.Issue.History.IssueSubstatusHistory
{
    public enum IssueSubstatusHistorySortOptions
    {
        Id,
        IssueIid,
        SubstatusIid,
        SubstatusName,
        ShouldPause,
        DurationMinutes,
        DurationHours,
        DurationDays,
        ModifiedById,
        ModifiedDate,
    }
}
