/*
 * Nine members are numbered 0 to 8, with Description at 3 and DisplayOrder at 4 by position.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Severities
{
    public enum SeveritySortOptionsDTO
    {
        Iid,
        Id,
        Name,
        Description,
        DisplayOrder,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
