/*
 * Location sortable columns numbered 0 to 21 in declaration order; Iid is 0 and Id 1, so inserting
 * a member shifts every later number.
 */
namespace Obverel.Domain.Models.Location
{
    public enum LocationSortOptions
    {
        Iid,
        Id,
        Name,
        Address1,
        Address2,
        City,
        State,
        Zip,
        Country,
        Phone,
        Phone2,
        Fax,
        Email,
        ContactPerson,
        RegionId,
        OrganizationId,
        CreatedBy,
        CreatedByUserNumber,
        CreatedDate,
        ModifiedBy,
        ModifiedByUserNumber,
        ModifiedDate,
    }
}
