/*
 * Finds a location by its LocationID text with an inline SQL query run through Dapper inside the
 * base class's PerformActionOnOpenConnection, logging both the input and the mapped Location.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

public class DapperLocationRepository : DapperBase, ILocationRepository
{
    /// <summary>
    /// Selects IID, LocationID and LocationName; Dapper maps these column names onto Location
    /// properties, so renaming a column here changes which property gets filled.
    /// </summary>
    private const string _sqlToFindLocationById = @"
            SELECT [l].[IID], [l].[LocationID], [l].[LocationName]
            FROM [Locations] [l]
            WHERE [l].[LocationID] = @LocationId
            ";

    public DapperLocationRepository(IDbConnection connection, ILogger<DapperLocationRepository> logger) : base(connection, logger)
    {
        logger.LogEntry();
        logger.LogExit();
    }

    /// <summary>
    /// Yields null when no Locations row has that LocationID, and only the first row when several
    /// do.
    /// </summary>
    public async Task<Location> FindById(string locationId)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(new { locationId });

        var result = await PerformActionOnOpenConnection(async connection =>
            await connection.QueryFirstOrDefaultAsync<Location>(
                _sqlToFindLocationById,
                GenerateParametersForFindLocationById(locationId)
        ));

        Logger.LogOutgoingValues(new { location = result });
        Logger.LogExit();
        return result;
    }

    private static object GenerateParametersForFindLocationById(string locationId)
    {
        return new
        {
            LocationId = locationId
        };
    }
}
