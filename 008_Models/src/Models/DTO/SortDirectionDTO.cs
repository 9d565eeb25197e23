/*
 * Asc is 0 and Desc is 1, so an unset field holds Asc.
 */
namespace Obverel.ApiV2.Site.Models.DTO
{
    public enum SortDirectionDTO
    {
        Asc,
        Desc
    }
}
