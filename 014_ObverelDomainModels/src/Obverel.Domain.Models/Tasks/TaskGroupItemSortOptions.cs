/*
 * Sort keys for items in a task group; Id is value 0.
 */
namespace Obverel.Domain.Models.Tasks;

public enum TaskGroupItemSortOptions
{
	Id,
	DisplayOrder,
	DependencyOrder,
	TaskGroupId
}
