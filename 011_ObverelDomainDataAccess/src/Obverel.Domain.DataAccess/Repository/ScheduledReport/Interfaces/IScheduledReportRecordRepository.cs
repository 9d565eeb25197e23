/*
 * Fetches the scheduled report record for a report ID.
 */
using Obverel.Domain.Models.ScheduledReport;

namespace Obverel.Domain.DataAccess.Repository.ScheduledReport.Interfaces;

public interface IScheduledReportRecordRepository
{
    Task<ScheduledReportRecord> GetRecord(int reportId);
}
