/*
 * Collects per-field criteria for querying report writer reports, built on FilterBase and keyed to
 * the report sort option.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.ReportWriter;

public class ReportFilter : FilterBase<ReportSortOption>
{
    public IntFilter ReportId { get; set; }
    public IntFilter QueryId { get; set; }
    public StringFilter Name { get; set; }
    public StringFilter Title { get; set; }
    public StringFilter Description { get; set; }
    public BooleanFilter IsShared { get; set; }
    /// <summary>
    /// Boolean criteria here match the report's sharing and detail-suppression flags.
    /// </summary>
    public BooleanFilter ShouldSuppressDetails { get; set; }
    public StringFilter CreatedBy { get; set; }
    public DateFilter CreatedDate { get; set; }
    public StringFilter ModifiedBy { get; set; }
    public DateFilter ModifiedDate { get; set; }
}
