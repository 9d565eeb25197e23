/*
 * Supplies data for sending report exports by email. It reads two application parameters, a
 * distribution entry's report and recipient details, and the QueryExportQueue items for a process
 * id. Those items are later marked as processed either one at a time by id or all together by
 * process id. Most calls go through the base class's ExecuteQuery and ExecuteNonQuery. The
 * schedule definition lookup calls Dapper directly.
 */
using Dapper;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.Reports;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class ReportsRepository : DapperRepository, IReportsRepository
    {
        /// <summary>
        /// Pivots rows of Parameters into one row: MAX over each CASE picks the single non-null
        /// value for each column. A CustomerID row with a null or empty value gives 'Obverel', but
        /// with no CustomerID row at all the result is NULL. UseHtmlEmail is 1 only for exactly
        /// 'True', 0 for any other value, and NULL when the row is absent.
        /// </summary>
        private const string _sqlToPullParameters = @"
            SELECT MAX( CASE WHEN Parameter = 'CustomerID'
                            THEN CASE WHEN COALESCE(ParameterValue, '') = '' THEN 'Obverel' ELSE ParameterValue END
                            ELSE NULL
                        END) AS CustomerId,
                    CONVERT(BIT, MAX(
                        CASE WHEN Parameter = 'UseHtmlEmail'
                            THEN CASE WHEN ParameterValue = 'True' THEN 1 ELSE 0 END
                            ELSE NULL
                        END)) AS UseHtmlEmail
                FROM Parameters
            ";

        /// <summary>
        /// First finds the schedule for the distribution, then runs the permissions procedure for
        /// it into a table variable. The inner join on that table means a distribution with no
        /// permission row returns nothing. ReportName comes from ReportDefinitions for 'Saved
        /// Search', from rwReport for 'Report Writer Report', and is null for any other type.
        /// NOLOCK reads those two tables without taking shared locks.
        /// </summary>
        private const string _sqlToPullReportInfo = @"
            DECLARE @Permissions TABLE
            (
                RptDistId int,
                UserID VARCHAR(50),
                EMail VARCHAR(100),
                PermLevel VARCHAR(20)
            )
            DECLARE @ScheduleId INT
            SELECT @ScheduleId = RptSchId FROM ReportDistribution WHERE RptDistID = @DistributionId
            INSERT INTO @Permissions
                EXEC sp_ReportSchedule_Permissions @ScheduleId
            SELECT rs.RptSchId AS ScheduleId, 
                    CASE 
                        WHEN rst.RptSchType = 'Saved Search' THEN ss.ReportName
                        WHEN rst.RptSchType = 'Report Writer Report' THEN rr.rwReportName
                    END AS ReportName, 
                    rs.RptSchName as ScheduleName, 
                    rst.RptSchType AS Type, 
                    f.Frequency, 
                    p.PermLevel AS PermissionLevel
                FROM ReportDistribution rd
                    INNER JOIN @Permissions p ON rd.RptDistId = p.RptDistId
                    INNER JOIN ReportSchedule rs ON rd.RptSchID = rs.RptSchID
                    INNER JOIN ReportScheduleType rst ON rst.RptSchTypeID = rs.RptSchTypeID
                    INNER JOIN Frequency f ON f.FreqID = rs.FreqID
                    LEFT OUTER JOIN ReportDefinitions ss (NOLOCK) ON ss.ReportID=rs.ReportID AND rst.RptSchType = 'Saved Search'
                    LEFT OUTER JOIN rwReport rr (NOLOCK) ON rr.rwReportID=rs.ReportID AND rst.RptSchType = 'Report Writer Report'
                WHERE rd.RptDistID = @DistributionId
            ";

        /// <summary>
        /// The user's Email is preferred. RptDistEmail is used when no user matches or that user's
        /// Email is null; the left join keeps distributions that have no user.
        /// </summary>
        private const string _sqlToPullRecipientInfo = @"
            SELECT rd.UserID as UserId, COALESCE(u.Email, rd.RptDistEmail) AS Email
                FROM ReportDistribution rd
                    LEFT OUTER JOIN Users u ON rd.UserID = u.UserID
                WHERE rd.RptDistID = @ReportDistributionId";

        /// <summary>
        /// Rows updated to any Status other than 1 drop out of this list.
        /// </summary>
        private const string _sqlToPullQueuedCsvExports = @"
            SELECT Id, ProcessId, RptDistId, Sql, DateProcessed, Status, StatusMessage
                FROM QueryExportQueue
                WHERE ProcessId = @processId
                    AND Status = 1
            ";

        private const string _sqlToMarkSingleCsvExportAsProcessed = @"
            UPDATE QueryExportQueue
                SET DateProcessed = @DateProcessed, Status = @Status, StatusMessage = @StatusMessage
                WHERE Id = @id
        ";

        /// <summary>
        /// Updates every row of the process, whatever its current status.
        /// </summary>
        private const string _sqlToMarkAllCsvExportsAsProcessed = @"
            UPDATE QueryExportQueue
                SET DateProcessed = @DateProcessed, Status = @Status, StatusMessage = @StatusMessage
                WHERE ProcessId = @ProcessId
        ";

        public ReportsRepository(IDbConnection connection, ILogger<ReportsRepository> logger) : base(connection, logger)
        {
        }

        public async Task<CsvEmailParameters> GetParameters()
        {
            var result = await ExecuteQuery<CsvEmailParameters>(_sqlToPullParameters, null);

            return result.FirstOrDefault();
        }

        /// <summary>
        /// If the joins give several rows, only the first is kept; no rows gives null.
        /// </summary>
        public async Task<ReportInfo> GetReportInfo(int reportDistributionId)
        {
            var result = await ExecuteQuery<ReportInfo>(_sqlToPullReportInfo, new { DistributionId = reportDistributionId });

            return result.FirstOrDefault();
        }

        public async Task<RecipientInfo> GetRecipientInfo(int reportDistributionId)
        {
            var result = await ExecuteQuery<RecipientInfo>(_sqlToPullRecipientInfo, new { ReportDistributionId = reportDistributionId });

            return result.FirstOrDefault();
        }

        public Task<IEnumerable<QueryExportQueueItem>> GetQueuedCsvExports(Guid processId)
        {
            return ExecuteQuery<QueryExportQueueItem>(_sqlToPullQueuedCsvExports, new { processId = processId });
        }

        /// <summary>
        /// DateTime.Now records local server time. Dapper sends the status enum as its underlying
        /// integer.
        /// </summary>
        public Task MarkQueuedCsvExportAsProcessed(Guid id, QueryExportQueueStatus status, string statusMessage)
        {
            return ExecuteNonQuery(_sqlToMarkSingleCsvExportAsProcessed, new { id, DateProcessed = DateTime.Now, status, statusMessage });
        }

        public Task MarkAllQueuedCsvExportsAsProcessed(Guid processId, QueryExportQueueStatus status, string statusMessage)
        {
            return ExecuteNonQuery(_sqlToMarkAllCsvExportsAsProcessed, new { processId, DateProcessed = DateTime.Now, status, statusMessage });
        }

        /// <summary>
        /// QuerySingleOrDefaultAsync gives null for no match and throws if more than one row
        /// matches. Only Id and Name are filled.
        /// </summary>
        public Task<Models.Reports.ScheduledReport> GetScheduledReportDefinition(int id)
        {
            const string _sqlToPullReportDefinition = @"SELECT RptSchId AS Id, RptSchName As Name FROM ReportSchedule WHERE RptSchID = @Id";
            return _connection.QuerySingleOrDefaultAsync<Models.Reports.ScheduledReport>(_sqlToPullReportDefinition, new { Id = id });
        }
    }
}
