/*
 * Iid is 0 and the default, and ModifiedDate is 3.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Locations.Regions
{
    public enum RegionSortOptionsDTO
    {
        Iid,
        Id,
        Name,
        ModifiedDate,
    }
}
