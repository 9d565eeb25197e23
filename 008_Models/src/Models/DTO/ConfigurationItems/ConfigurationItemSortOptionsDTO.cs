/*
 * Nine members are numbered 0 to 8 by position, and Iid, at 0, is what an unset field holds.
 */
namespace Obverel.ApiV2.Site.Models.DTO.ConfigurationItems
{
    public enum ConfigurationItemSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        Type,
        Description,
        IsActive,
        ModifiedByUserId,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
