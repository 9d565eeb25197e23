/*
 * Extends the generic SQL repository for report work: loading email parameters and recipient and
 * report info, fetching queued CSV exports for a process Guid, marking one or all of them
 * processed, and reading a nullable scheduled report.
 */
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.Reports;

namespace Obverel.Domain.DataAccess.Infrastructure.Interfaces;

public interface IReportsRepository : IGenericRepository {
    Task<CsvEmailParameters> GetParameters();
    Task<RecipientInfo> GetRecipientInfo(int reportDistributionId);
    Task<ReportInfo> GetReportInfo(int reportScheduleId);
    Task<IEnumerable<QueryExportQueueItem>> GetQueuedCsvExports(Guid processId);
    Task MarkQueuedCsvExportAsProcessed(Guid id, QueryExportQueueStatus status, string statusMessage);
    Task MarkAllQueuedCsvExportsAsProcessed(Guid processId, QueryExportQueueStatus status, string statusMessage);
    Task<ScheduledReport?> GetScheduledReportDefinition(int id);
}
