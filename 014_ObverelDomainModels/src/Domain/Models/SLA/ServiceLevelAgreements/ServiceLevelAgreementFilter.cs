/*
 * Collects per-field criteria for querying service level agreements, built on AdvancedFilter with
 * this same type as its type argument.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.SLA.ServiceLevelAgreements;

/// <summary>
/// Passing itself as the type argument means every base member typed by that argument works with
/// this filter type.
/// </summary>
public class ServiceLevelAgreementFilter : AdvancedFilter<ServiceLevelAgreementFilter>
{
    public IntFilter Id { get; set; }
    public IntFilter Iid { get; set; }
    public IntFilter ServiceLevelIid { get; set; }
    public StringFilter ClientType { get; set; }
    public IntFilter ClientIid { get; set; }
    public IntFilter SeverityIid { get; set; }
    public DateFilter StartDate { get; set; }
    public DateFilter EndDate { get; set; }
    /// <summary>
    /// WithinDates holds a single date criterion that matches no single property on the agreement
    /// models.
    /// </summary>
    public DateFilter WithinDates { get; set; }
    public IntFilter CreatedByUserIid { get; set; }
    public DateFilter CreatedDate { get; set; }
    public IntFilter ModifiedByUserIid { get; set; }
    public DateFilter ModifiedDate { get; set; }
}
