/*
 * Organization membership sort fields: Id is 0 and Name 1.
 */
namespace Obverel.Domain.Models.Organization
{
    public enum OrganizationMembershipSortOptions
    {
        Id,
        Name
    }
}
