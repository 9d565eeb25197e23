/*
 * Defines the query criteria for subtypes. SubtypeRootFilter pairs SubtypeFilter with its sort
 * options, and each nullable property holds a typed condition on one subtype field.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Subtypes;

public class SubtypeRootFilter : AdvancedRootFilter<SubtypeFilter, SubtypeSortOptions> { }

public class SubtypeFilter : AdvancedFilter<SubtypeFilter>
{
    /// <summary>
    /// Subtypes are filtered by Iid alone, and there are no Id or Level conditions.
    /// </summary>
    public IntFilter? Iid { get; set; }
    public StringFilter? Name { get; set; }
    public IntFilter? ParentIid { get; set; }
    public FloatFilter? DisplayOrder { get; set; }
    public IntFilter? CreatedByUserIid { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public IntFilter? ModifiedByUserIid { get; set; }
    public DateFilter? ModifiedDate { get; set; }
    public StringFilter? Tooltip { get; set; }
    public BooleanFilter? TooltipIsAgentOnly { get; set; }
    public BooleanFilter? IsActive { get; set; }
}
