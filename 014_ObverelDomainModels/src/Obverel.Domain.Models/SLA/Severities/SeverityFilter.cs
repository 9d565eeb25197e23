/*
 * Defines the query criteria for severities. SeverityRootFilter pairs SeverityFilter with
 * SeveritySortOptions, and each nullable property holds a typed condition on one severity field.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.SLA.Severities;

public class SeverityRootFilter : AdvancedRootFilter<SeverityFilter, SeveritySortOptions> { }

public class SeverityFilter : AdvancedFilter<SeverityFilter>
{
    public IntFilter? Id { get; set; }
    public IntFilter? Iid { get; set; }
    public StringFilter? Name { get; set; }
    public StringFilter? Description { get; set; }
    /// <summary>
    /// FloatFilter fits the double-typed DisplayOrder used by the create and update models.
    /// </summary>
    public FloatFilter? DisplayOrder { get; set; }
    public IntFilter? CreatedByUserIid { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public IntFilter? ModifiedByUserIid { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
