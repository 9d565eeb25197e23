/*
 * Sort keys for tasks; Iid is the zero default value.
 */
namespace Obverel.Domain.Models.Tasks;

public enum TaskSortOptions
{
	Iid,
	Id,
	Name,
	Type,
	DisplayOrder,
	IsActive,
	CreatedBy,
	CreatedByUserIid,
	CreatedDate,
	ModifiedBy,
	ModifiedByUserIid,
	ModifiedDate
}
