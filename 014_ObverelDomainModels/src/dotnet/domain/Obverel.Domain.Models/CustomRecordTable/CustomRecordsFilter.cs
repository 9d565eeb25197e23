/*
 * Search criteria for custom records, built on FilterBase with CustomRecordSortOptions: an int
 * filter on Id, a string filter for each of the fifty numbered fields, and date and user-Iid
 * filters for creation and modification, each nullable and null until set.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.CustomRecordTable;

/// <summary>
/// Derives from FilterBase like CauseFilter and TimeZoneFilter, rather than from AdvancedFilter
/// like the class and configuration item filters.
/// </summary>
public class CustomRecordsFilter : FilterBase<CustomRecordSortOptions>
{
    /// <summary>
    /// Id is the only numeric criterion on the record itself; all fifty numbered fields are matched
    /// with StringFilter.
    /// </summary>
    public IntFilter? Id { get; set; }

    /// <summary>
    /// Field1 to Field50 pair by number with Field1Label to Field50Label in
    /// CustomRecordsDefinitions.
    /// </summary>
    public StringFilter? Field1 { get; set; }

    public StringFilter? Field2 { get; set; }

    public StringFilter? Field3 { get; set; }

    public StringFilter? Field4 { get; set; }

    public StringFilter? Field5 { get; set; }

    public StringFilter? Field6 { get; set; }

    public StringFilter? Field7 { get; set; }

    public StringFilter? Field8 { get; set; }

    public StringFilter? Field9 { get; set; }

    public StringFilter? Field10 { get; set; }

    public StringFilter? Field11 { get; set; }

    public StringFilter? Field12 { get; set; }

    public StringFilter? Field13 { get; set; }

    public StringFilter? Field14 { get; set; }

    public StringFilter? Field15 { get; set; }

    public StringFilter? Field16 { get; set; }

    public StringFilter? Field17 { get; set; }

    public StringFilter? Field18 { get; set; }

    public StringFilter? Field19 { get; set; }

    public StringFilter? Field20 { get; set; }

    public StringFilter? Field21 { get; set; }

    public StringFilter? Field22 { get; set; }

    public StringFilter? Field23 { get; set; }

    public StringFilter? Field24 { get; set; }

    public StringFilter? Field25 { get; set; }

    public StringFilter? Field26 { get; set; }

    public StringFilter? Field27 { get; set; }

    public StringFilter? Field28 { get; set; }

    public StringFilter? Field29 { get; set; }

    public StringFilter? Field30 { get; set; }

    public StringFilter? Field31 { get; set; }

    public StringFilter? Field32 { get; set; }

    public StringFilter? Field33 { get; set; }

    public StringFilter? Field34 { get; set; }

    public StringFilter? Field35 { get; set; }

    public StringFilter? Field36 { get; set; }

    public StringFilter? Field37 { get; set; }

    public StringFilter? Field38 { get; set; }

    public StringFilter? Field39 { get; set; }

    public StringFilter? Field40 { get; set; }

    public StringFilter? Field41 { get; set; }

    public StringFilter? Field42 { get; set; }

    public StringFilter? Field43 { get; set; }

    public StringFilter? Field44 { get; set; }

    public StringFilter? Field45 { get; set; }

    public StringFilter? Field46 { get; set; }

    public StringFilter? Field47 { get; set; }

    public StringFilter? Field48 { get; set; }

    public StringFilter? Field49 { get; set; }

    /// <summary>
    /// Field50 ends the numbered run, matching Field50Label in CustomRecordsDefinitions.
    /// </summary>
    public StringFilter? Field50 { get; set; }

    /// <summary>
    /// Audit users can be filtered only by Iid; the CreatedBy and ModifiedBy names carried by
    /// ExistingCustomRecords have no criteria here.
    /// </summary>
    public IntFilter? CreatedByUserIid { get; set; }

    public DateFilter? CreatedDate { get; set; }

    public IntFilter? ModifiedByUserIid { get; set; }

    public DateFilter? ModifiedDate { get; set; }
}
