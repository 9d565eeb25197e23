/*
 * Fetches the reports available to a caller by passing permission flags, an organization id and an
 * optional user id to ExecuteQuery with the name sp_RptSchNames_Combo.
 */
using System.Data;
using Obverel.Domain.DataAccess.Repository.ScheduledReport.Interfaces;
using Obverel.Domain.Models.ScheduledReport;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.ScheduledReport;


public class AvailableReportsRepository(IDbConnection connection, ILogger<AvailableReportsRepository> logger): DapperRepository(connection, logger), IAvailableReportsRepository
{
    public async Task<IEnumerable<ViewAvailableReports>>
        GetAvailableReports(bool isAdmin, bool canViewAdmin, bool internalOrg, int orgId, string? userId = null)
    {
        // The anonymous object's property names, IsAdmin through UserId, are what ExecuteQuery
        // receives with the procedure name; UserId stays null when the caller omits userId.
        var parms = new
        {
            IsAdmin = isAdmin, 
            CanViewAdmin = canViewAdmin, 
            InternalOrg = internalOrg, 
            OrgId = orgId, 
            UserId = userId
        };
        return await ExecuteQuery<ViewAvailableReports>("sp_RptSchNames_Combo", parms);
    }
}
