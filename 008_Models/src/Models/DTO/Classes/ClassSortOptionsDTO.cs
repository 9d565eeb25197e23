/*
 * Implicit numbering makes Iid 0 and ModifiedDate 7, and inserting a member shifts the later
 * numbers.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Classes
{
    public enum ClassSortOptionsDTO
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
