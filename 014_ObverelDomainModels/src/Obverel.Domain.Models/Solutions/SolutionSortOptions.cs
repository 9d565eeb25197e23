/*
 * Sort keys for solutions, with both user names and user iids.
 */
namespace Obverel.Domain.Models.Solutions;

public enum SolutionSortOptions
{
	Iid,
	Id,
	Name,
	Description,
	DisplayOrder,
	CreatedBy,
	CreatedByUserIid,
	CreatedDate,
	ModifiedBy,
	ModifiedByUserIid,
	ModifiedDate,
}
