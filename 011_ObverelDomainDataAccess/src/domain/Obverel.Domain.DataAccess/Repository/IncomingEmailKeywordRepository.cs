/*
 * Looks up one incoming-email keyword by KeywordID through the base class's
 * QueryFirstOrDefaultAsync. KeywordID is aliased to Id so the row maps onto IncomingEmailKeyword,
 * and an unknown id yields null.
 */
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class IncomingEmailKeywordRepository(
        IDbConnection connection,
        ILogger<IncomingEmailKeywordRepository> logger
    ) : DapperRepository(connection, logger), IIncomingEmailKeywordRepository
    {
        public async Task<IncomingEmailKeyword?> GetById(int id) =>
            await QueryFirstOrDefaultAsync<IncomingEmailKeyword>(
                "SELECT KeywordID AS [Id], Keyword FROM IEM_Keywords WHERE KeywordID = @KeywordId",
                new { KeywordId = id },
                commandType: CommandType.Text
            );
    }
}
