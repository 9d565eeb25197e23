/*
 * Three members are numbered 0 to 2, with Iid as the default.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Organizations
{
    public enum OrganizationSortOptionsDTO
    {
        Iid,
        Name,
        ModifiedDate
    }
}
