/*
 * Describes a location as the API returns it: identity, address and contact fields, optional links
 * to a region and an organization, user-defined-field values, and creation and modification audit
 * data. The fields and limits match the create payload, with three changes: a server-assigned IID
 * is added, a nested Udfs object replaces the three flat strings, and four read-only audit
 * properties are added. The schema requires the identity, address, contact, link and Udfs
 * properties but not the audit ones. Most of those required properties can still be null, so
 * clients should expect a key that is present with a null value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations;

[SwaggerSchema("__Readonly_Model", Required = new[] {
    nameof(Iid), nameof(Id), nameof(Name),
    nameof(AddressLineOne), nameof(AddressLineTwo), nameof(City), nameof(State), nameof(PostalCode), nameof(Country),
    nameof(PhoneOne), nameof(PhoneTwo), nameof(Fax), nameof(Email), nameof(ContactPerson),
    nameof(RegionIid), nameof(OrganizationIid),
    nameof(Udfs)
})]
public class LocationDTO : IAddress, IModifiedAudit, ICreatedAudit
{
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public required string Name { get; set; }

    [MaxLength(25)]
    [SwaggerSchema(Nullable = false)]
    public required string Id { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? AddressLineOne { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? AddressLineTwo { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? City { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? State { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true, Description = "Zip or Postal Code.")]
    public string? PostalCode { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? Country { get; set; }

    [Phone]
    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? PhoneOne { get; set; }

    [Phone]
    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? PhoneTwo { get; set; }

    [Phone]
    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? Fax { get; set; }

    [EmailAddress]
    [MaxLength(100)]
    [SwaggerSchema(Nullable = true)]
    public string? Email { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? ContactPerson { get; set; }

    [SwaggerSchema(Nullable = true, Description = "IID of the region designated as this location's region.")]
    public int? RegionIid { get; set; }

    [SwaggerSchema(Nullable = true, Description = "IID of the organization designated as this location's organization.")]
    public int? OrganizationIid { get; set; }

    // Udfs is nullable, so a location may carry null here instead of an object with an empty
    // TextFields list.
    [SwaggerSchema(Nullable = true)]
    public ReadonlyLocationUdfValuesDTO? Udfs { get; set; }

    // The audit properties are left out of the Required list above, while the region model
    // requires all four of its audit properties.
    [SwaggerSchema("__createdByUserIid", Title = "Created By User iid", ReadOnly = true, Nullable = true)]
    public int? CreatedByUserIid { get; set; }

    [SwaggerSchema("__modifiedByUserIid", Title = "Modified By User iid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    [SwaggerSchema("__createdDate", Title = "Created Date", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? CreatedDate { get; set; }

    [SwaggerSchema("__modifiedDate", Title = "Modified Date", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ModifiedDate { get; set; }
}
