/*
 * Collects per-field criteria for querying regions, built on FilterBase and keyed to the region
 * sort options.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Region;

public class RegionFilter : FilterBase<RegionSortOptions>
{
    public IntFilter Iid { get; set; }
    public StringFilter Code { get; set; }
    public StringFilter Name { get; set; }
    public StringFilter CreatedBy { get; set; }
    /// <summary>
    /// The creator and modifier can each be matched by text id or by numeric user number.
    /// </summary>
    public IntFilter CreatedByUserNumber { get; set; }
    public DateFilter CreatedDate { get; set; }
    public StringFilter ModifiedBy { get; set; }
    public IntFilter ModifiedByUserNumber { get; set; }
    public DateFilter ModifiedDate { get; set; }
}
