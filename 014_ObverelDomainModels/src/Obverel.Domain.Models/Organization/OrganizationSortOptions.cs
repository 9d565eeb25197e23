/*
 * Organization sort fields: Id 0, Name 1, ModifiedDate 2.
 */
namespace Obverel.Domain.Models.Organization
{
    public enum OrganizationSortOptions
    {
        Id,
        Name,
        ModifiedDate
    }
}
