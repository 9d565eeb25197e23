/*
 * Eight members are numbered by position, with Iid at 0 and ModifiedDate at 7.
 */
namespace Obverel.ApiV2.Site.Models.DTO.SubStatus
{
    public enum SubstatusSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        DisplayOrder,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
