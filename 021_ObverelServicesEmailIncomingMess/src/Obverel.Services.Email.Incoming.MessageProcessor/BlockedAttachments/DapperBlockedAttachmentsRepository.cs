/*
 * Reads every AttachmentHash value from the IemBlockedAttachments table with Dapper and returns
 * the values as strings, for AttachmentFilter to compare against computed content hashes.
 */
using System.Data;
using Dapper;

namespace Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;

public class DapperBlockedAttachmentsRepository : DapperBase, IBlockedAttachmentsRepository
{
    public DapperBlockedAttachmentsRepository(IDbConnection connection, ILogger<DapperBlockedAttachmentsRepository> logger): base(connection, logger)
    {
        Logger.LogEntry();
        Logger.LogExit();
    }

    public async Task<IEnumerable<string>> GetBlockedAttachmentHashes()
    {
        Logger.LogEntry();
        // The query runs through the base class's PerformActionOnOpenConnection with the injected
        // connection, and the values are returned without filtering or case conversion.
        var result = await PerformActionOnOpenConnection(async connection =>
            await connection.QueryAsync<string>("SELECT AttachmentHash FROM IemBlockedAttachments", commandType: CommandType.Text));
        Logger.LogOutgoingValues(new { result });
        Logger.LogExit();
        return result;
    }
}
