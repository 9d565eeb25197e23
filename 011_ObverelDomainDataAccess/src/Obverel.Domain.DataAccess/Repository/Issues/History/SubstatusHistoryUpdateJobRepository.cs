/*
 * Backfills substatus durations in batches. GetContextForBackdatedHistory returns up to batchSize
 * history rows that still have no DurationMinutes, along with their issue's open state and closed
 * date. Those rows are then passed back to SetDurationMinutes as id/minutes pairs.
 * SetDurationMinutes sends all pairs as one JSON parameter and applies them in a single UPDATE.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Issues.History
{
    public class SubstatusHistoryUpdateJobRepository : DapperRepository, ISubstatusHistoryUpdateJobRepository
    {
        /// <summary>
        /// OPENJSON reads the properties HistoryId and DurationMinutes by exact path, so the
        /// serialized objects must use those names. The WHERE equality drops unmatched rows, so the
        /// left join acts as an inner join and only listed ids change.
        /// </summary>
        private const string _updateDurationSql =
            """
            UPDATE [ish]
                SET [DurationMinutes] = [j].[DurationMinutes]
            FROM IssuesSubstatusHistory [ish]
            LEFT OUTER JOIN OPENJSON(@Json)
            WITH (
                [HistoryId] int '$.HistoryId',
                [DurationMinutes] int '$.DurationMinutes'
            ) AS [j] ON [ish].[SubstatHistID] = [j].[HistoryId]
            WHERE [ish].[SubstatHistID] = [j].[HistoryId]
            """;

        public SubstatusHistoryUpdateJobRepository(IDbConnection connection, ILogger<SubstatusHistoryUpdateJobRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// Selects rows from closed issues that lack DurationMinutes, plus rows from open issues
        /// that lack it but already have an end date. History rows without a matching issue have a
        /// null IsOpen and match neither branch.
        /// </summary>
        public async Task<IEnumerable<SubstatusDurationContext>> GetContextForBackdatedHistory(int batchSize = 2000)
        {
            Query query = new Query("IssuesSubstatusHistory AS ish")
                .Select(["ish.IssueNbr AS IssueIid", "ish.SubstatHistID AS Id", "ish.SubstatHistModStartDate AS StartDate", "ish.SubstatHistModEndDate AS EndDate", "i.IsOpen AS IsOpen", "i.ClosedDate AS IssueClosedDate"])
                .LeftJoin("Issues as i", "ish.IssueNbr", "i.IssueNbr")
                .Where(q => q.Where("i.IsOpen", false).WhereNull("ish.DurationMinutes"))
                .OrWhere(q => q.Where("i.IsOpen", true).WhereNotNull("ish.SubstatHistModEndDate").WhereNull("ish.DurationMinutes"))
                .Limit(batchSize);

            SqlResult result = Compile(query);
            return await _connection.QueryAsync<SubstatusDurationContext>(result.Sql, result.NamedBindings);
        }

        public async Task SetDurationMinutes(IEnumerable<UpdateSubstatusDurationMinutes> rowsToUpdate)
        {
            // Returns early on a null or empty sequence, so no empty JSON update is sent.
            if (rowsToUpdate == null || !rowsToUpdate.Any())
            {
                return;
            }
            // One round trip updates the whole batch, for example 2000 pairs, instead of one
            // statement per row.
            await _connection.ExecuteAsync(_updateDurationSql, new
            {
                Json = @JsonSerializer.Serialize(rowsToUpdate)
            });
        }
    }
}
