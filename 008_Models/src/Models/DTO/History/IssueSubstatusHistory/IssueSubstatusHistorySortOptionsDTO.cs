/*
 * Id is 0 and the default, and ModifiedDate is 4, the last of five.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory
{
    public enum IssueSubstatusHistorySortOptionsDTO
    {
        Id,
        IssueIid,
        SubstatusIid,
        ModifiedById,
        ModifiedDate
    }
}
