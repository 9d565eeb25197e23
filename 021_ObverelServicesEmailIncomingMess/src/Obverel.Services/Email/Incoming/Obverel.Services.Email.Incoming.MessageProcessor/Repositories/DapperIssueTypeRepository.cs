/*
 * Looks up an issue type tree for an email subject by calling the stored procedure
 * sp_IEM_IssueType_Sel through Dapper. A private helper builds the procedure's parameters, and the
 * query runs inside the base class's PerformActionOnOpenConnection. The result is logged and
 * returned unchanged.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
public class DapperIssueTypeRepository : DapperBase, IIssueTypeRepository
{
    public DapperIssueTypeRepository(IDbConnection connection, ILogger<DapperIssueTypeRepository> logger) : base(connection, logger)
    {
        logger.LogEntry();
        logger.LogExit();
    }

    /// <summary>
    /// Returns the first row the procedure yields, mapped to IssueTypeTree by column name, or null
    /// when it yields no rows; any further rows are ignored.
    /// </summary>
    public async Task<IssueTypeTree> GetMatchingIssueTypeTree(string subject, bool matchExact)
    {
        Logger.LogEntry();
        var parameters = GenerateParametersForIssueTypeSelect(subject, matchExact);

        var result = await PerformActionOnOpenConnection(connection =>
            connection.QueryFirstOrDefaultAsync<IssueTypeTree>(
                "sp_IEM_IssueType_Sel",
                parameters,
                commandType: CommandType.StoredProcedure)
        );

        Logger.LogOutgoingValues(new { issueTypeTree = result });
        Logger.LogExit();
        return result;
    }

    /// <summary>
    /// These names must match the procedure's own parameter names; matchExact is passed as
    /// IsExactMatch.
    /// </summary>
    private static DynamicParameters GenerateParametersForIssueTypeSelect(string subject, bool matchExact)
    {
        var parameters = new DynamicParameters();
        parameters.Add("IsExactMatch", matchExact);
        parameters.Add("Subject", subject);
        return parameters;
    }
}
