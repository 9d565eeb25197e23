/*
 * Pairs the agreement filter with agreement sort options in the generic advanced root filter.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class ServiceLevelAgreementRootFilter : AdvancedRootFilter<ServiceLevelAgreementFilter, ServiceLevelAgreementSortOptions>
{
}
