/*
 * Reads QuickPick rows with Dapper: one full record by ID, one by name, or a list of every ID and
 * name. The two full-record queries share a base SELECT whose column aliases line up with
 * QuickPick properties, and each appends its own WHERE clause. Every query runs inside the base
 * class's PerformActionOnOpenConnection.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

public class DapperQuickPickRepository : DapperBase, IQuickPickRepository
{
    /// <summary>
    /// The LEFT OUTER JOIN keeps quick picks that have no note, and Description is then null. Only
    /// notes with FirstNote = 1 are joined, but if a quick pick had two such notes it would produce
    /// two rows, and the single-record reads keep only the first.
    /// </summary>
    private const string _sqlToGetQuickPickBaseQuery = @"
SELECT  qp.QuickPickId as Id,
        qp.QuickPickName as Name,
        qp.IssueDescription AS Subject,
        n.NoteText as Description,
        qp.SeverityId,
        qp.IssueTypeId,
        qp.IssueSubTypeID AS SubType1Id,
        qp.IssueSubType2ID AS SubType2Id,
        qp.IssueSubType3ID AS SubType3Id,
        qp.IssueSubType4ID AS SubType4Id,
        qp.AssignedToIid,
        qp.ClassId,
        qp.NextActionedToIid,
        qp.PriorityId,
        qp.SubStatusId,
        qp.OrganizationId,
        qp.LocationIid
    FROM QuickPick qp
        LEFT OUTER JOIN QuickPickNotes n ON qp.QuickPickId = n.QuickPickId AND n.FirstNote = 1";

    /// <summary>
    /// The CRLF puts the filter on its own line after the join; because the WHERE clause is
    /// appended, the base query must not carry a WHERE of its own.
    /// </summary>
    private const string _sqlToGetQuickPickById = _sqlToGetQuickPickBaseQuery + "\r\n    WHERE qp.QuickPickId = @id";

    /// <summary>
    /// Uses the same base query filtered by exact name; if several quick picks share a name, all of
    /// them match and GetByName keeps only the first row.
    /// </summary>
    private const string _sqlToGetQuickPickByName = _sqlToGetQuickPickBaseQuery + "\r\n    WHERE qp.QuickPickName = @name";

    private const string _sqlToGetAllIdsAndNames = @"
SELECT qp.QuickPickId AS Id, qp.QuickPickName as Name
    FROM QuickPick qp
";

    public DapperQuickPickRepository(IDbConnection connection, ILogger<DapperQuickPickRepository> logger) :
        base(connection, logger)
    {
        logger.LogEntry();
        logger.LogExit();
    }

    public async Task<QuickPick> GetById(int id)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(id);

        var result = await PerformActionOnOpenConnection(async connection =>
            await connection.QueryFirstOrDefaultAsync<QuickPick>(
                _sqlToGetQuickPickById, new { id }));

        Logger.LogOutgoingValues(new { quickPick = result });
        Logger.LogExit();
        return result;
    }

    public async Task<QuickPick> GetByName(string name)
    {
        Logger.LogEntry();
        Logger.LogIncomingValues(name);

        var result = await PerformActionOnOpenConnection(async connection =>
            await connection.QueryFirstOrDefaultAsync<QuickPick>(
                _sqlToGetQuickPickByName, new { name }));

        Logger.LogOutgoingValues(new { quickPick = result });
        Logger.LogExit();
        return result;
    }

    /// <summary>
    /// Materialises the rows into a list so the logged and returned value is a concrete collection;
    /// an empty QuickPick table gives an empty list.
    /// </summary>
    public async Task<IEnumerable<QuickPickIdAndName>> GetAllIdsAndNames()
    {
        Logger.LogEntry();

        var result = await PerformActionOnOpenConnection(async connection =>
            (await connection.QueryAsync<QuickPickIdAndName>(
                _sqlToGetAllIdsAndNames)).ToList());

        Logger.LogOutgoingValues(new { quickPicks = result });
        Logger.LogExit();
        return result;
    }
}
