/*
 * Matches the first five members of the assignment history sort, numbered 0 to 4 alike.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory
{
    public enum IssueNextActionHistorySortOptionsDTO
    {
        Id,
        IssueIid,
        AssignedToId,
        AssignedDate,
        AssignedById,
    }
}
