/*
 * Sort keys for severities; Id is the zero default value.
 */
namespace Obverel.Domain.Models.SLA.Severities;

public enum SeveritySortOptions
{
	Id,
	Iid,
	Name,
	Description,
	DisplayOrder,
	CreatedByUserIid,
	CreatedDate,
	ModifiedByUserIid,
	ModifiedDate
}
