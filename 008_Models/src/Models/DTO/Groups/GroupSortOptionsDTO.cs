/*
 * Values follow position, so Id is 4, IsAgentOnly is 6 and Iid is 0.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Groups
{
    public enum GroupSortOptionsDTO
    {
        Iid,
        Name,
        IsActive,
        IsRoundRobin,
        Id,
        PrimaryOrganizationIid,
        IsAgentOnly
    }
}
