/*
 * Read-only API shape of one custom record. It holds an Iid, fifty string fields named Field1 to
 * Field50, and audit data: who created and last modified the record, given as user Iids, and when.
 * Only Iid is listed as required in the schema.
 */
using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.CustomRecordTables;

/// <summary>
/// One record of the custom record table: its IID, its fifty fields and its audit data.
/// </summary>
[SwaggerSchema(Required = new[] { "Iid" }, Description = "__Readonly_Model")]
public class CustomRecordsDTO
{
    // Iid is the one required member, and it is marked read-only and non-nullable.
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Iid { get; set; }

    // The fifty fields are untyped strings with no schema annotation, so their meaning and format
    // are not defined here.
    public string Field1 { get; set; }

    public string Field2 { get; set; }

    public string Field3 { get; set; }

    public string Field4 { get; set; }

    public string Field5 { get; set; }

    public string Field6 { get; set; }

    public string Field7 { get; set; }

    public string Field8 { get; set; }

    public string Field9 { get; set; }

    public string Field10 { get; set; }

    public string Field11 { get; set; }

    public string Field12 { get; set; }

    public string Field13 { get; set; }

    public string Field14 { get; set; }

    public string Field15 { get; set; }

    public string Field16 { get; set; }

    public string Field17 { get; set; }

    public string Field18 { get; set; }

    public string Field19 { get; set; }

    public string Field20 { get; set; }

    public string Field21 { get; set; }

    public string Field22 { get; set; }

    public string Field23 { get; set; }

    public string Field24 { get; set; }

    public string Field25 { get; set; }

    public string Field26 { get; set; }

    public string Field27 { get; set; }

    public string Field28 { get; set; }

    public string Field29 { get; set; }

    public string Field30 { get; set; }

    public string Field31 { get; set; }

    public string Field32 { get; set; }

    public string Field33 { get; set; }

    public string Field34 { get; set; }

    public string Field35 { get; set; }

    public string Field36 { get; set; }

    public string Field37 { get; set; }

    public string Field38 { get; set; }

    public string Field39 { get; set; }

    public string Field40 { get; set; }

    public string Field41 { get; set; }

    public string Field42 { get; set; }

    public string Field43 { get; set; }

    public string Field44 { get; set; }

    public string Field45 { get; set; }

    public string Field46 { get; set; }

    public string Field47 { get; set; }

    public string Field48 { get; set; }

    public string Field49 { get; set; }

    public string Field50 { get; set; }

    // All four audit members are read-only and nullable, so a record without creation or change
    // data returns them as null.
    [SwaggerSchema("__createdByUserIid", ReadOnly = true, Nullable = true)]
    public int? CreatedByUserIid { get; set; }

    // The created and modified dates are plain DateTime values with no offset.
    [SwaggerSchema("__createdDate", ReadOnly = true, Nullable = true)]
    public DateTime? CreatedDate { get; set; }

    [SwaggerSchema("__modifiedByUserIid", ReadOnly = true, Nullable = true)]
    public int? ModifiedByUserIid { get; set; }

    [SwaggerSchema("__modifiedDate", ReadOnly = true, Nullable = true)]
    public DateTime? ModifiedDate { get; set; }
}
