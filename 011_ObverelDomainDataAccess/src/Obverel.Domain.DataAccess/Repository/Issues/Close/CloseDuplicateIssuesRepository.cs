/*
 * Closes a batch of issues: one SQL update, built with SqlKata and run through Dapper, clears the
 * open flag and stamps the local close time on every Issues row whose IssueNbr is in the given
 * list.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Issues.Close.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.Close;

public class CloseDuplicateIssuesRepository(IDbConnection connection, ILogger<CloseDuplicateIssuesRepository> logger) : DapperRepository(connection, logger), ICloseDuplicateIssuesRepository
{
    public async Task UpdateIssueStatus(IEnumerable<int> issuesToUpdate, string initiatingUserId)
    {
        var query = new Query("Issues")
            .AsUpdate(new
            {
                OpenInd = false,
                ClosedDate = new DateTime(DateTime.Now.Ticks, DateTimeKind.Local)
            })
            .WhereIn("IssueNbr", issuesToUpdate);

        var compile = Compile(query);

        await _connection.ExecuteAsync(compile.Sql, compile.NamedBindings);
    }
}
