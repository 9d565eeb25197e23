/*
 * Loads the single record for one scheduled report by calling ExecuteQuery with sp_RptSchID_Sel.
 */
using System.Data;
using Obverel.Domain.DataAccess.Repository.ScheduledReport.Interfaces;
using Obverel.Domain.Models.ScheduledReport;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.ScheduledReport;

public class ScheduledReportRecordRepository(IDbConnection connection, ILogger<ScheduledReportRecordRepository> logger )
    : DapperRepository(connection, logger), IScheduledReportRecordRepository
{
    public async Task<ScheduledReportRecord?> GetRecord(int reportId)
    {
        // The null-conditional guards a null sequence; SingleOrDefault then gives null for no rows
        // and throws if more than one row comes back.
        return (await ExecuteQuery<ScheduledReportRecord>(
            "sp_RptSchID_Sel",
            new { RptSchID = reportId }
        ))?.SingleOrDefault();
    }
}
