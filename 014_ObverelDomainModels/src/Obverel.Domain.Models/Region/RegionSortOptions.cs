/*
 * Region sort fields: Iid 0, Code 1, Name 2, ModifiedDate 3.
 */
namespace Obverel.Domain.Models.Region
{
    public enum RegionSortOptions
    {
        Iid,
        Code,
        Name,
        ModifiedDate
    }
}
