/*
 * Sort keys for SLA calculation rows; ClientIid is the zero default.
 */
namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public enum SlaCalcSortOptions
{
	ClientIid,
	ClientType,
	SeverityIid,
	ResponseTime
}
