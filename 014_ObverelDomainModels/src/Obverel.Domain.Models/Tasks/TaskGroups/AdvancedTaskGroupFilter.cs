/*
 * Binds TaskGroupFilter to TaskGroupSortOptions as the root filter for task group queries.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Tasks.TaskGroups;

public class AdvancedTaskGroupFilter : AdvancedRootFilter<TaskGroupFilter, TaskGroupSortOptions> { }
