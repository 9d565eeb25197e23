using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.SLA.ServiceLevels;

public static class ServiceLevelAgreementQueryExtensions
{
    /// <summary>
    /// Checks if today is within the coverage period.
    /// </summary>
    public static Query TodayIsWithinCoverage(this Query query, bool isWithin, string startDateColumn,
        string endDateColumn,
        bool isOr = false)
    {
        // When isWithin is false no condition is added at all, so this turns the coverage filter
        // off rather than asking for rows outside coverage.
        if (!isWithin) return query;

        // GETDATE() is cut back to midnight of the current server day, so 15:30 today becomes
        // 00:00 today. Both ends of BETWEEN are inclusive, so an end date stored as today at
        // midnight still counts as covered. The column names go into the SQL text as written, not
        // as parameters.
        return isOr
            ? query.OrWhereRaw(
                $"DATEADD(DAY, DATEDIFF(DAY, 0, GETDATE()), 0) BETWEEN {startDateColumn} AND {endDateColumn}")
            : query.WhereRaw(
                $"DATEADD(DAY, DATEDIFF(DAY, 0, GETDATE()), 0) BETWEEN {startDateColumn} AND {endDateColumn}");
    }

    /// <summary>
    /// Filters severity by filter or the default severity ID linked to the SLA.
    /// </summary>
    public static Query SlaCalcSeverityFilter(this Query query, SlaCalcFilter slaCalcFilter, bool isOr = false)
    {
        // When nested filters are present, this adds no severity condition at all.
        if (slaCalcFilter.NestedFilters != null && slaCalcFilter.NestedFilters.Any())
        {
            return query;
        }

        // Use SLA default ID when no severity was specified.
        if (slaCalcFilter.SeverityIid?.Values == null || !slaCalcFilter.SeverityIid.Values.Any())
        {
            // This assumes the enclosing query has the aliases slt and sla.
            if (!isOr)
            {
                return query.WhereRaw("slt.SeverityID = sla.DefaultSeverityID");
            }

            return query.OrWhereRaw("slt.SeverityID = sla.DefaultSeverityID");
        }

        return query
            .DefaultIntFilter(slaCalcFilter.SeverityIid, "slt.SeverityID", isOr);
    }
}
