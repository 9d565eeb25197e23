/*
 * Maps a priority name to its PriorityID by running an inline query through Dapper inside the base
 * class's PerformActionOnOpenConnection, logging both the name and the result.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
public class DapperPriorityRepository : DapperBase, IPriorityRepository
{
    /// <summary>
    /// Only PriorityID is selected, so any other property of Priority keeps its default value after
    /// mapping.
    /// </summary>
    private const string _sqlToFindPriorityByName = @"
SELECT p.PriorityID
    FROM Priorities p
    WHERE p.Priority = @PriorityName
";

    public DapperPriorityRepository(IDbConnection connection, ILogger<DapperPriorityRepository> logger)
        : base(connection, logger)
    {
        logger.LogEntry();
        logger.LogExit();
    }

    /// <summary>
    /// Returns null when no Priorities row has that name, and only the first row when several do.
    /// </summary>
    public async Task<Priority> FindByName(string priorityName)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { priorityName });

        var result = await PerformActionOnOpenConnection(async connection =>
            await connection.QueryFirstOrDefaultAsync<Priority>(
                _sqlToFindPriorityByName,
                GenerateParametersForFindPriorityByName(priorityName)
        ));

        Logger.LogOutgoingValues(new { priority = result });
        Logger.LogExit();
        return result;
    }

    private static object GenerateParametersForFindPriorityByName(string priorityName)
    {
        return new
        {
            PriorityName = priorityName
        };
    }
}
