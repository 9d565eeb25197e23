/*
 * Looks up a recurring issue's id and name by key with Dapper, using the connection held by the
 * base class.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository;

public class RecurringIssueRepository : DapperRepository, IRecurringIssueRepository
{
    public RecurringIssueRepository(IDbConnection connection, ILogger<RecurringIssueRepository> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Ids of zero or below return null without a database call. Otherwise the aliases fill only Id
    /// and Name, and a missing row also gives null.
    /// </summary>
    public async Task<RecurringIssue> GetById(int id)
    {
        if (id <= 0)
        {
            return null;
        }

        const string sql = @"
                    SELECT RecurringIssuesID AS Id, RecurringIssuesName AS Name
                        FROM RecurringIssues
                        WHERE RecurringIssuesID = @id
                ";
        var entry = await _connection.QueryFirstOrDefaultAsync<RecurringIssue>(sql, new { id });
        return entry;
    }
}
