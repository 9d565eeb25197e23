/*
 * Pairs the service level filter with its sort options in the generic advanced root filter.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.SLA.ServiceLevels;

public class ServiceLevelRootFilter : AdvancedRootFilter<ServiceLevelFilter, ServiceLevelSortOptions>
{
}
