/*
 * Looks up a sub-status ID from its display name with one parameterised text query, run through
 * PerformActionOnOpenConnection. It yields null when no SubStatus row has that exact name.
 */
#nullable enable
using System.Threading.Tasks;
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

public class DapperSubStatusRepository
    : DapperBase, ISubStatusRepository
{
    /// <summary>
    /// The query has no ORDER BY. If several rows share a name, which ID comes first is left to the
    /// database.
    /// </summary>
    private const string _sqlToFindSubStatusIdByName = @"
SELECT ss.SubStatusID
    FROM SubStatus ss
    WHERE ss.SubStatus = @SubStatusName
";

    public DapperSubStatusRepository(System.Data.IDbConnection connection, ILogger<DapperSubStatusRepository> logger)
        : base(connection, logger)
    {
        this.Logger.LogEntry();

        this.Logger.LogExit();
    }

    /// <summary>
    /// Querying as int? makes a missing row return null rather than 0, so callers can tell "not
    /// found" apart from a real ID. Only the first matching row is read.
    /// </summary>
    public async Task<int?> FindByName(string subStatusName)
    {
        this.Logger.LogEntry();

        this.Logger.LogIncomingValues(
            new
            {
                subStatusName,
            }
        );

        var result = await this.PerformActionOnOpenConnection(
            async connection => await connection.QueryFirstOrDefaultAsync<int?>(
                    _sqlToFindSubStatusIdByName,
                    param: GenerateParametersForFindSubStatusIdByName(subStatusName),
                    commandType: System.Data.CommandType.Text
                )
        );

        this.Logger.LogOutgoingValues(new { result });

        this.Logger.LogExit();

        return result;
    }

    private static object GenerateParametersForFindSubStatusIdByName(string subStatusName)
    {
        return new
        {
            SubStatusName = subStatusName
        };
    }
}
