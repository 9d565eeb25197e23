/*
 * Lists the recipients of one scheduled report by calling ExecuteQuery with sp_RptSchDist_Sel.
 */
using System.Data;
using Obverel.Domain.DataAccess.Repository.ScheduledReport.Interfaces;
using Obverel.Domain.Models.ScheduledReport;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.ScheduledReport;

public class ReportRecipientRepository(
    IDbConnection connection,
    ILogger<ReportRecipientRepository> logger
): DapperRepository(connection, logger), IReportRecipientRepository
{
    public async Task<IEnumerable<ReportRecipient>> GetRecipients(int scheduledReportId)
    {
        // RptSchID carries the scheduled report id, while RptDistID is always sent as 0.
        return await ExecuteQuery<ReportRecipient>(
            "sp_RptSchDist_Sel",
            new
            {
                RptSchID = scheduledReportId,
                RptDistID = 0
            }
        );
    }
}
