/*
 * Id is 0 and the default, OldValue is 3, NewValue is 4, and ModifiedDate is last at 7.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory
{
    public enum IssueAuditHistorySortOptionsDTO
    {
        Id,
        IssueIid,
        Type,
        OldValue,
        NewValue,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate
    }
}
