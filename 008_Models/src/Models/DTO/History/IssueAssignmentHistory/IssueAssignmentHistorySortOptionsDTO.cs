/*
 * Id, not Iid, comes first, so it takes value 0 and is the default, while AutoAssignType is 5.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory
{
    public enum IssueAssignmentHistorySortOptionsDTO
    {
        Id,
        IssueIid,
        AssignedToId,
        AssignedDate,
        AssignedById,
        AutoAssignType
    }
}
