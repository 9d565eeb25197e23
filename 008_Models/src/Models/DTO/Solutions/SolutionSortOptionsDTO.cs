/*
 * Eleven members are numbered 0 to 10, and CreatedBy and CreatedByUserIid are separate values, 5
 * and 6.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Solutions
{
    public enum SolutionSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        Description,
        DisplayOrder,
        CreatedBy,
        CreatedByUserIid,
        CreatedDate,
        ModifiedBy,
        ModifiedByUserIid,
        ModifiedDate,
    }
}
