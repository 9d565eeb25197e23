/*
 * Ten members are numbered 0 to 9 by position, with Color at 4 and DisplayOrder at 5.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Priorities
{
    public enum PrioritySortOptionsDTO
    {
        Iid,
        Id,
        Name,
        Message,
        Color,
        DisplayOrder,
        CreatedByUserIid,
        CreatedDate,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
