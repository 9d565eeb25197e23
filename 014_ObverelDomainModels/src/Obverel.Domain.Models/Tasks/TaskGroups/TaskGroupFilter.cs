/*
 * Holds the per-field conditions for task group queries, and AdvancedTaskGroupFilter pairs it with
 * sort options. Audit users are matched by name only, with no numeric user key conditions.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Tasks.TaskGroups;

public class TaskGroupFilter : AdvancedFilter<TaskGroupFilter>
{
    public IntFilter? Id { get; set; }
    public StringFilter? Name { get; set; }
    public FloatFilter? DisplayOrder { get; set; }
    public FloatFilter? DependencyOrder { get; set; }
    public BooleanFilter? IsActive { get; set; }
    public StringFilter? CreatedBy { get; set; }
    public DateFilter? CreatedDate { get; set; }
    public StringFilter? ModifiedBy { get; set; }
    public DateFilter? ModifiedDate { get; set; }
}
