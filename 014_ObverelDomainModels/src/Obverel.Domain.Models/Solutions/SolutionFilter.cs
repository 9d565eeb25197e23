/*
 * Defines the query criteria for solutions. SolutionRootFilter pairs SolutionFilter with
 * SolutionSortOptions, and each nullable property holds a typed condition on one field of
 * ViewSolution.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Solutions;

public class SolutionRootFilter : AdvancedRootFilter<SolutionFilter, SolutionSortOptions> { }

public class SolutionFilter : AdvancedFilter<SolutionFilter>
{
    public IntFilter? Iid { get; set; }
    public IntFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public StringFilter? Description { get; set; }
    public FloatFilter? DisplayOrder { get; set; }
    /// <summary>
    /// The creator can be matched by name text through CreatedBy or by numeric user key through
    /// CreatedByUserIid, and the modifier pair works the same way.
    /// </summary>
    public StringFilter? CreatedBy { get; set; }
    public IntFilter? CreatedByUserIid { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public StringFilter? ModifiedBy { get; set; }
    public IntFilter? ModifiedByUserIid { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
