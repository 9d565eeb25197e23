using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Tasks;

/// <summary>
/// Derives from FilterBase with a sort type, not from the AdvancedFilter pair used by the task
/// group filters.
/// </summary>
public class TaskFilter : FilterBase<TaskSortOptions>
{
    public IntFilter? Iid { get; set; }
    public IntFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public StringFilter? Type { get; set; }
    public FloatFilter? DisplayOrder { get; set; }
    /// <summary>
    /// Filters the IsActive flag that UpdateTask adds. TaskBase itself has no such flag.
    /// </summary>
    public BooleanFilter? IsActive { get; set; }
    public StringFilter? CreatedBy { get; set; }
    public IntFilter? CreatedByUserIid { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public StringFilter? ModifiedBy { get; set; }
    public IntFilter? ModifiedByUserIid { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
