/*
 * Lists each substatus history interval for the given issues, with its start, a computed end and
 * whether the substatus rule pauses it.
 */
using Microsoft.Extensions.Logging;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Substatuses.Interfaces;
using Obverel.Domain.Models.Substatuses;

namespace Obverel.Domain.DataAccess.Repository.Substatuses;

public class SubstatusRulesRepository : DapperRepository, ISubstatusRulesRepository
{
    public SubstatusRulesRepository(System.Data.IDbConnection connection, ILogger<DapperRepository> logger) : base(connection, logger)
    {
    }

    public async Task<IEnumerable<SubstatusPauseRule>> GetPauseRulesForIssues(IEnumerable<int> issues)
    {
        // The CASE works out the end. With no recorded end, an open issue ends now and a closed
        // one at its ClosedDate. An end later than ClosedDate is clamped to it: an issue closed on
        // day 10 with history ending on day 12 gives day 10. The left join keeps intervals that
        // have no rule, which leaves ShouldPause null.
        var (sql, dictionaryParam) = Compile(
            new SqlKata.Query("IssuesSubstatusHistory as ISH")
            .Select(
                "i.IssueNbr",
                "ish.SubstatHistModStartDate as StartDate",
                "sr.SubstatusRulePause as ShouldPause"
            )
            .SelectRaw($@"CASE 
							WHEN COALESCE(ish.SubstatHistModEndDate,0)=0 AND i.IsOpen = CAST(1 AS BIT) THEN GETDATE()
                            WHEN COALESCE(ish.SubstatHistModEndDate,0)=0 AND i.[IsOpen] <> CAST(1 AS BIT) THEN i.ClosedDate
                            WHEN ish.SubstatHistModEndDate > i.ClosedDate THEN i.ClosedDate
                            ELSE ish.SubstatHistModEndDate
						END AS EndDate")
            .Join("Issues as i",
                "i.IssueNbr",
                "ish.IssueNbr")
            .LeftJoin("SubstatusRules as sr",
                "sr.SubstatusID",
                "ish.subStatusId")
            .WhereIn("ish.IssueNbr", issues)
            );

        return await this._connection.QueryAsync<SubstatusPauseRule>(sql, dictionaryParam);
    }
}
