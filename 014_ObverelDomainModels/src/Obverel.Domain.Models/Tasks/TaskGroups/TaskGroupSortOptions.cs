/*
 * Sort keys for task groups, including display and dependency order.
 */
namespace Obverel.Domain.Models.Tasks.TaskGroups;

public enum TaskGroupSortOptions
{
	Id,
	Name,
	DisplayOrder,
	DependencyOrder,
	IsActive,
	CreatedBy,
	CreatedDate,
	ModifiedBy,
	ModifiedDate
}
