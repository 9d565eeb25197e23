/*
 * Sort keys for service levels; Iid, not Id, is the zero default.
 */
namespace Obverel.Domain.Models.SLA.ServiceLevels;

public enum ServiceLevelSortOptions
{
	Iid,
	Id,
	Name,
	Comment,
	DisplayOrder,
	CreatedByUserIid,
	CreatedDate,
	ModifiedByUserIid,
	ModifiedDate
}
