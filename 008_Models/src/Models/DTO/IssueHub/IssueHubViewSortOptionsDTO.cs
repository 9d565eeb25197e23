/*
 * A single member, Iid, so the only named value is 0.
 */
namespace Obverel.ApiV2.Site.Models.DTO.IssueHub
{
    public enum IssueHubViewSortOptionsDTO
    {
        Iid,
    }
}
