/*
 * Location search request: inherited paging and sorting, plus one optional criterion for each
 * location property. Each criterion is typed by the property's kind: integer criteria for IIDs,
 * string criteria for text, and date-time criteria for the audit dates. A nested
 * user-defined-field filter is also included. The property names match LocationDTO's, so each
 * criterion lines up with the field of the same name. Every criterion is nullable, so a request
 * sets only the fields it filters on.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations;

[SwaggerSchema(Description = "__Filter")]
public class LocationFilterDTO : LocationPageAndSortDTO, IAddressFilter, IModifiedAuditFilter, ICreatedAuditFilter
{
    public IntCriteriaDTO? Iid { get; set; }
    public StringCriteriaDTO? Id { get; set; }
    public StringCriteriaDTO? Name { get; set; }

    public StringCriteriaDTO? AddressLineOne { get; set; }
    public StringCriteriaDTO? AddressLineTwo { get; set; }
    public StringCriteriaDTO? City { get; set; }
    public StringCriteriaDTO? State { get; set; }
    public StringCriteriaDTO? PostalCode { get; set; }
    public StringCriteriaDTO? Country { get; set; }
    public StringCriteriaDTO? PhoneOne { get; set; }
    public StringCriteriaDTO? PhoneTwo { get; set; }
    public StringCriteriaDTO? Fax { get; set; }
    public StringCriteriaDTO? Email { get; set; }
    public StringCriteriaDTO? ContactPerson { get; set; }

    public IntCriteriaDTO? RegionIid { get; set; }
    public IntCriteriaDTO? OrganizationIid { get; set; }

    public IntCriteriaDTO? CreatedByUserIid { get; set; }
    public DateTimeCriteriaDTO? CreatedDate { get; set; }

    public IntCriteriaDTO? ModifiedByUserIid { get; set; }
    public DateTimeCriteriaDTO? ModifiedDate { get; set; }

    /// <summary>
    /// This filters through LocationUdfFilterDTO, which accepts text-field criteria only.
    /// </summary>
    public LocationUdfFilterDTO? Udfs { get; set; }
}
