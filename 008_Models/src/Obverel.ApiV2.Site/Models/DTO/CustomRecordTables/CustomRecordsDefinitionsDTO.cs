/*
 * Describes one record table's display names for API documentation and model binding: a table
 * label, fifty numbered field labels and two audit values. Each label is a string of at most 50
 * characters that the OpenAPI schema marks as required and non-null. The audit values are marked
 * read-only and nullable. No methods run here. Behaviour comes only from the attributes, which
 * Swashbuckle reads when building the schema and which DataAnnotations validation reads wherever
 * it runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.CustomRecordTables;

/// <summary>
/// The Required array names properties by string, so renaming, adding or removing a property means
/// editing this list by hand, or the schema will name a property that does not exist. The array
/// lists all 51 labels plus both audit properties. Required and nullable are separate OpenAPI
/// ideas: a required key must be present, while Nullable decides whether its value may be null. The
/// Description string is passed into the schema as written.
/// </summary>
[SwaggerSchema(
    Required = new[] { "TableLabel", "Field1Label", "Field2Label", "Field3Label", "Field4Label", "Field5Label", "Field6Label", "Field7Label", "Field8Label", "Field9Label", "Field10Label", "Field11Label", "Field12Label", "Field13Label", "Field14Label", "Field15Label", "Field16Label", "Field17Label", "Field18Label", "Field19Label", "Field20Label", "Field21Label", "Field22Label", "Field23Label", "Field24Label", "Field25Label", "Field26Label", "Field27Label", "Field28Label", "Field29Label", "Field30Label", "Field31Label", "Field32Label", "Field33Label", "Field34Label", "Field35Label", "Field36Label", "Field37Label", "Field38Label", "Field39Label", "Field40Label", "Field41Label", "Field42Label", "Field43Label", "Field44Label", "Field45Label", "Field46Label", "Field47Label", "Field48Label", "Field49Label", "Field50Label", "ModifiedByUserIid", "ModifiedDate" },
    Description = "__Readonly_Model")]
public class CustomRecordsDefinitionsDTO
{
    // Only MaxLength is a DataAnnotations validation attribute here. MaxLengthAttribute treats
    // null as valid, so a null label passes validation even though the schema lists it as required
    // and non-null. A 51-character label fails wherever DataAnnotations validation runs.
    // Swashbuckle also emits maxLength 50 for this string.
    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string TableLabel { get; set; }

    // Field1Label through Field50Label repeat the same two attributes. A change to the length
    // limit or nullability has to be made on each of the fifty properties and on TableLabel to
    // keep them consistent.
    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field1Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field2Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field3Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field4Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field5Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field6Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field7Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field8Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field9Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field10Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field11Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field12Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field13Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field14Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field15Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field16Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field17Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field18Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field19Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field20Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field21Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field22Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field23Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field24Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field25Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field26Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field27Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field28Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field29Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field30Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field31Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field32Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field33Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field34Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field35Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field36Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field37Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field38Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field39Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field40Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field41Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field42Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field43Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field44Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field45Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field46Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field47Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field48Label { get; set; }

    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field49Label { get; set; }

    // Field50Label is the last numbered label. The Required array above stops at Field50Label, so
    // any new Field51Label also needs its name added there.
    [MaxLength(50)]
    [SwaggerSchema(Nullable = false)]
    public string Field50Label { get; set; }

    // ReadOnly = true marks the property readOnly in the generated schema. The constructor
    // argument becomes the schema description. Because the property is also in the Required array,
    // the schema expects the key to be present, and Nullable = true lets its value be null. Being
    // an int?, the property binds to null when the incoming body omits it.
    [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    // This follows the same rules as ModifiedByUserIid: readOnly, nullable and still listed as
    // required. DateTimeOffset keeps the UTC offset, so a value serialized from this property
    // carries its offset alongside the local time.
    [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
    public DateTimeOffset? ModifiedDate { get; set; }
}
