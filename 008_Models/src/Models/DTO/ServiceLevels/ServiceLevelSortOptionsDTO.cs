/*
 * Nine members run from Iid at 0 through ModifiedDate at 8, with Comment at 3 and DisplayOrder at
 * 4.
 */
namespace Obverel.ApiV2.Site.Models.DTO.ServiceLevels
{
    public enum ServiceLevelSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        Comment,
        DisplayOrder,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
