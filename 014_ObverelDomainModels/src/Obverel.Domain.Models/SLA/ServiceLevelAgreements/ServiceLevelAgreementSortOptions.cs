/*
 * Sort keys for service level agreements; Id is value 0, so an unset option equals Id.
 */
namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public enum ServiceLevelAgreementSortOptions
{
	Id,
	Iid,
	ServiceLevelIid,
	ClientType,
	ClientIid,
	SeverityIid,
	StartDate,
	EndDate,
	CreatedByUserIid,
	CreatedDate,
	ModifiedByUserIid,
	ModifiedDate
}
