/*
 * Filters task group items by item Id or by owning TaskGroupId, with TaskGroupItemSortOptions for
 * sorting.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Tasks;

public class TaskGroupItemFilter : FilterBase<TaskGroupItemSortOptions>
{
    public IntFilter? Id { get; set; }
    public IntFilter? TaskGroupId { get; set; }
}
