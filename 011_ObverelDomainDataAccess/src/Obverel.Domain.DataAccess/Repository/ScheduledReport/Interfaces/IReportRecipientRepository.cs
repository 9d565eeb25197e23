/*
 * Lists the recipients of one scheduled report, looked up by its ID.
 */
using Obverel.Domain.Models.ScheduledReport;

namespace Obverel.Domain.DataAccess.Repository.ScheduledReport.Interfaces;

public interface IReportRecipientRepository
{
    Task<IEnumerable<ReportRecipient>> GetRecipients(int scheduledReportId);
}
