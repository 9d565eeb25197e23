/*
 * Pairs the calculation filter with its sort options in the generic advanced root filter.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class SlaCalcRootFilter : AdvancedRootFilter<SlaCalcFilter, SlaCalcSortOptions>
{
}
