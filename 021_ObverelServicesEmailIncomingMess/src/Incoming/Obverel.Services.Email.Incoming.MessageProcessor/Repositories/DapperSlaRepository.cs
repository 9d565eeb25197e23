/*
 * Reads and records service-level agreements for issues through two stored procedures, each run
 * via the base class's PerformActionOnOpenConnection. FindSlaToApply asks the database which SLA
 * fits an issue and severity, and ApplySlaToIssue writes that choice back. Each public method logs
 * its entry, inputs, result where there is one, and exit around the database call. The parameter
 * objects are built by static helpers, and their property names are the names the procedures
 * receive.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

public class DapperSlaRepository
    : DapperBase, ISlaRepository
{
    public DapperSlaRepository(System.Data.IDbConnection connection, ILogger<DapperSlaRepository> logger)
        : base(connection, logger)
    {
        this.Logger.LogEntry();

        this.Logger.LogExit();
    }

    /// <summary>
    /// Returns the first row from sp_slSLA_Calc mapped onto FindSlaToApplyResult. If the procedure
    /// returns no row, QueryFirstOrDefaultAsync gives the default, so callers get null.
    /// </summary>
    public async Task<FindSlaToApplyResult?> FindSlaToApply(int issueNbr, int? severityId)
    {
        this.Logger.LogEntry();

        this.Logger.LogIncomingValues(new { issueNbr, severityId });

        var result = await this.PerformActionOnOpenConnection(
            async connection => await connection.QueryFirstOrDefaultAsync<FindSlaToApplyResult>(
                "sp_slSLA_Calc",
                param: GenerateParametersForFindSlaToApply(issueNbr, severityId),
                commandType: System.Data.CommandType.StoredProcedure)
         );
        this.Logger.LogOutgoingValues(new { result });

        this.Logger.LogExit();
        return result;
    }

    /// <summary>
    /// Runs sp_slServiceLevelIssues_Ins for its side effect. Any affected-row count that
    /// ExecuteAsync returns is discarded.
    /// </summary>
    public async Task ApplySlaToIssue(int issueNbr, int severityId, int slaId)
    {
        this.Logger.LogEntry();

        this.Logger.LogIncomingValues(new { issueNbr, severityId, slaId });

        await this.PerformActionOnOpenConnection(
            async connection => await connection.ExecuteAsync(
                "sp_slServiceLevelIssues_Ins",
                param: GenerateParametersForApplySlaToIssue(issueNbr, severityId, slaId),
                commandType: System.Data.CommandType.StoredProcedure)
        );

        this.Logger.LogExit();
    }

    /// <summary>
    /// A missing severity is sent as 0, because the procedure parameter receives an int rather than
    /// a database null. For example, issue 512 with no severity sends issueNbr = 512 and severityId
    /// = 0.
    /// </summary>
    private static object GenerateParametersForFindSlaToApply(int issueNbr, int? severityId)
    {
        return new
        {
            issueNbr,
            severityId = severityId ?? 0
        };
    }

    /// <summary>
    /// The issue number is sent under the name issueId, which must match the procedure's parameter.
    /// now is passed as a typed null, and validityOnly is always 0.
    /// </summary>
    private static object GenerateParametersForApplySlaToIssue(int issueNbr, int severityId, int slaId)
    {
        return new
        {
            issueId = issueNbr,
            severityId = severityId,
            slaId = slaId,
            now = (DateTime?)null,
            validityOnly = 0
        };
    }
}
