/*
 * Describes a region as the API returns it: an integer IID, a string Id of up to 25 characters, a
 * name of up to 50, and who created and last modified it and when. The Swagger attributes list all
 * seven properties as required in the schema and mark the IID and the four audit properties
 * read-only.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations.Regions;

[SwaggerSchema("__Readonly_Model", Required = new[] { nameof(Iid), nameof(Id), nameof(Name), nameof(CreatedByUserIid), nameof(ModifiedByUserIid), nameof(CreatedDate), nameof(ModifiedDate) })]
public class RegionDTO : IModifiedAudit, ICreatedAudit
{
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    // The Id is capped at 25 characters, half of Name's 50, so a 26-character Id fails wherever
    // data-annotation validation runs.
    [MaxLength(25)]
    [SwaggerSchema(Nullable = false)]
    public required string Id { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public required string Name { get; set; }

    [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
    public int? CreatedByUserIid { get; set; }

    [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = false)]
    public DateTimeOffset? CreatedDate { get; set; }

    [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ModifiedDate { get; set; }
}
