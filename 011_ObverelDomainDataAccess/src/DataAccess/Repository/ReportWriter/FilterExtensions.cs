/*
 * Builds the filter part of a report search by chaining one typed filter call per ReportFilter
 * property onto a SqlKata query, each tied to a column of the report table aliased "r".
 */
using Obverel.Domain.DataAccess.ExtensionMethods;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models.ReportWriter;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.ReportWriter;

public static class FilterExtensions
{
    public static Query AddFilters(this Query queryDefinition, ReportFilter filter)
    {
        // Name, Title and Description values go through StringAsDoubledApostropheHtml.Encode
        // before they reach the query, so they are compared in that encoded form. CreatedBy and
        // ModifiedBy are passed on as given.
        return queryDefinition
            .DefaultIntFilter(filter.ReportId, "r.rwReportID")
            .DefaultIntFilter(filter.QueryId, "r.rwQueryID")
            .DefaultStringFilter(filter.Name, "r.rwReportName", StringAsDoubledApostropheHtml.Encode)
            .DefaultStringFilter(filter.Title, "r.rwReportTitle", StringAsDoubledApostropheHtml.Encode)
            .DefaultStringFilter(filter.Description, "r.rwReportDesc", StringAsDoubledApostropheHtml.Encode)
            .DefaultBooleanFilter(filter.IsShared, "r.rwReportShared")
            .DefaultBooleanFilter(filter.ShouldSuppressDetails, "r.rwReportSuppressDetails")
            .DefaultStringFilter(filter.CreatedBy, "r.rwReportCreatedBy")
            .DefaultDateFilter(filter.CreatedDate, "r.rwReportCreatedDate")
            .DefaultStringFilter(filter.ModifiedBy, "r.rwReportModifiedBy")
            .DefaultDateFilter(filter.ModifiedDate!, "r.rwReportModifiedDate");
    }
}
