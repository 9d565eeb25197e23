/*
 * Members are numbered 0 to 9 in order, so Iid is 0 and the default value.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Causes
{
    public enum CauseSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        DisplayOrder,
        CreatedBy,
        CreatedByUserIid,
        CreatedDate,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate
    }
}
