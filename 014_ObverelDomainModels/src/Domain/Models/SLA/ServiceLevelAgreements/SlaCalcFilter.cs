/*
 * Criteria for calculating which service level applies, built on AdvancedFilter with this same
 * type as its type argument.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

public class SlaCalcFilter : AdvancedFilter<SlaCalcFilter>
{
    public IntFilter ServiceLevelIid { get; set; }
    public IntFilter ClientIid { get; set; }
    public StringFilter ClientType { get; set; }
    public IntFilter SeverityIid { get; set; }
    public IntFilter ResponseTime { get; set; }
    /// <summary>
    /// A plain bool rather than a field filter, so it is always present and false when not set.
    /// </summary>
    public bool IsWithinCoverage { get; set; }
}
