/*
 * Twenty members take numbers 0 to 19 by position, so Iid is 0 and ModifiedDate is 19.
 * CreatedByUserIid and ModifiedByUserIid sit before the two date members, at 16 and 17.
 */
namespace Obverel.ApiV2.Site.Models.DTO.Locations
{
    public enum LocationSortOptionsDTO
    {
        Iid,
        Name,
        Id,
        AddressLineOne,
        AddressLineTwo,
        City,
        State,
        PostalCode,
        Country,
        PhoneOne,
        PhoneTwo,
        Fax,
        Email,
        ContactPerson,
        RegionIid,
        OrganizationIid,
        CreatedByUserIid,
        ModifiedByUserIid,
        CreatedDate,
        ModifiedDate,
    }
}
