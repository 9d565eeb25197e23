/*
 * Request body for creating a location. Name and Id are required both by the C# required modifier
 * and in the schema, and every other field is optional and nullable. Data-annotation attributes
 * cap string lengths and check phone and email formats. The region and organization are linked by
 * IID only. Unlike the read model, this payload carries three flat Udf strings in place of a
 * nested user-defined-field object.
 */
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.DTO.Locations.Udfs;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations;

[SwaggerSchema("__Create_Model", Required = new[] { nameof(Name), nameof(Id) })]
public class CreateLocationDTO
{
    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public required string Name { get; set; }

    // The Id is limited to 25 characters, half of Name's 50.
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

    // The Phone and EmailAddress format checks apply on top of the length caps, and a null value
    // passes both.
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

    // Each of the three Udf strings is capped at 50 characters, the same limit as most of the
    // address fields.
    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? Udf1 { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? Udf2 { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = true)]
    public string? Udf3 { get; set; }

}
