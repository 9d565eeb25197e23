/*
 * Reads and writes the SLA rows for an issue. The queries are built with SqlKata and most are
 * compiled through the base class's Compile helper. Lookups find the issue's assets and people,
 * the SLA already applied, the best asset agreement, the first qualifying response note and a
 * stored-procedure response time. Write methods add, update or delete ServiceLevelIssues rows,
 * always matched by IssueNbr. Every method shares the injected connection and awaits its own
 * single command.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.ServiceLevels;
using Obverel.Domain.Models.Issue.Create.ServiceLevelIssues;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Compilers;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Issues.Create;

public class IssueSlaRepository(IDbConnection connection, ILogger<DapperRepository> logger) : DapperRepository(connection, logger), IIssueSlaRepository
{
    /// <summary>
    /// SQL Server expression that truncates the current date and time to midnight of the same day,
    /// so 14:30 becomes 00:00 and a whole-day start/end range test holds all day.
    /// </summary>
    private const string _currentDay = "DATEADD(DAY, DATEDIFF(DAY, 0, GETDATE()), 0)";

    /// <summary>
    /// Returns null when no row is found.
    /// </summary>
    public async Task<AssetsOnIssue?> GetAssetsOnIssue(int issueIid)
    {
        var query = new Query("Issues as i")
            .Select("i.IssueNbr as IssueIid", "submitted.UserID as SubmitterID", "assigned.UserID as AssignedTo")
            .SelectCount("ia.AssetId", "ia.IssueNumber", "AssetCount")
            .Distinct()
            .LeftJoin("IssueAssets as ia", "ia.IssueNumber", "i.IssueNbr")
            .LeftJoin("Users as assigned", "assigned.UserNbr", "i.AssignedToIid")
            .LeftJoin("Users as submitted", "submitted.UserNbr", "i.SubmittedByIid")
            .Where("i.IssueNbr", issueIid);

        var compile = Compile(query);
        var command = await _connection.QuerySingleOrDefaultAsync<AssetsOnIssue>(compile.Sql, compile.NamedBindings);

        // A missing assignee is replaced by the marker string, so callers get a non-null value
        // when there is a row.
        if (command != null && command.AssignedTo == null)
        {
            command.AssignedTo = "xNonex";
        }

        return command;
    }

    /// <summary>
    /// Takes the row with the highest SLIssuesID as the current one. Dapper's scalar conversion
    /// gives 0 when no row exists.
    /// </summary>
    public async Task<int> GetCurrentAppliedSlaId(int issueIid)
    {
        var query = new Query("ServiceLevelIssues")
            .Select("SLAID")
            .Where("IssueNbr", issueIid)
            .OrderByDesc("SLIssuesID")
            .Limit(1);

        var compile = Compile(query);
        return await _connection.ExecuteScalarAsync<int>(compile.Sql, compile.NamedBindings);
    }

    public async Task<SlaCalcResult?> GetAssetSlas(int issueIid)
    {
        // The CTE is named "Assets" like the table, so the join in slasQuery reads only this
        // issue's asset IDs rather than all assets.
        var assetsQuery = new Query("IssueAssets as ia")
            .Select("ia.AssetID")
            .Where("IssueNumber", issueIid);

        var slasQuery = new Query("ServiceLevelAgreements as sla")
            .Select("sla.SLAID", "sla.DefaultSeverityID", "sla.SLID", "sla.ClientType", "slt.ResponseTime")
            .SelectRaw("MIN([slt].[ResponseTime]) OVER () AS [MinResponseTime]")
            .Join("Assets", "Assets.AssetID", "sla.ClientID", "=", "inner join")
            .Join("ServiceLevelTerms as slt", "slt.SLID", "sla.SLID", "=", "inner join")
            .WhereRaw("LOWER(ClientType) = 'asset' AND " + _currentDay + " BETWEEN [sla].[ServiceStartDate] AND [sla].[ServiceEndDate]");

        var query = new Query("MinResponseTime as mrq")
            .With("Assets", assetsQuery)
            .With("MinResponseTime", slasQuery)
            .Select(
                "mrq.SLAID AS AgreementIid",
                "mrq.DefaultSeverityID AS DefaultSeverityIid",
                "mrq.SLID AS ServiceLevelIid",
                "mrq.ClientType AS ClientType"
            )
            .WhereRaw("[mrq].ResponseTime = [mrq].MinResponseTime")
            .OrderBy("mrq.SLAID")
            .Limit(1);

        // Compiled by its own compiler instance with legacy pagination instead of the base helper,
        // so Limit(1) is rendered under those rules alongside the two CTEs.
        Compiler compiler = new ModifiedCompiler() { UseLegacyPagination = true };
        var compile = compiler.Compile(query);
        var command = await _connection.QueryFirstOrDefaultAsync<SlaCalcResult>(
            compile.Sql,
            compile.NamedBindings);

        return command;
    }

    public async Task<int> CreateServiceLevelIssue(CreateServiceLevelIssue serviceLevelIssue)
    {
        var idQuery = new Query("Issues AS i")
            .Select("i.SubmittedDate")
            .Where("i.IssueNbr", serviceLevelIssue.IssueIid)
            .Limit(1);

        // A one-row CTE of parameter values. A null agreement is stored as 0, and
        // DateTime.MinValue is treated as "no response time" and written as NULL.
        var valueQuery = new Query()
            .SelectRaw("? AS IssueIid, ? AS SeverityIid, ? AS AgreementIid, ? AS ResponseTime, ? AS FirstCallResolution",
                serviceLevelIssue.IssueIid, serviceLevelIssue.SeverityIid, serviceLevelIssue.AgreementIid ?? 0, serviceLevelIssue.ResponseTime == DateTime.MinValue ?
                null : serviceLevelIssue.ResponseTime, serviceLevelIssue.FirstCallResolution);

        var sourceQuery = new Query("SlaValues AS scv")
            .Join("ExistingIssue AS i", j => j, "CROSS APPLY")
            .Select("scv.{IssueIid, SeverityIid, AgreementIid, ResponseTime, FirstCallResolution}")
            .SelectRaw("ISNULL(i.SubmittedDate, GETDATE()) AS SLIssueCreated");

        var insertQuery = new Query("ServiceLevelIssues")
            .With("ExistingIssue", idQuery)
            .With("SlaValues", valueQuery)
            .AsInsert(
                ["IssueNbr", "SeverityID", "SLAID", "ResponseTime", "FirstCallResolution", "SLIssueCreated"],
                sourceQuery
            );

        var spCompile = Compile(insertQuery);
        // SCOPE_IDENTITY in the same batch returns the identity of the row just inserted.
        return await _connection.ExecuteScalarAsync<int>(spCompile.Sql + "; SELECT SCOPE_IDENTITY();", spCompile.NamedBindings);
    }

    /// <summary>
    /// Updates every ServiceLevelIssues row for the issue and returns the affected-row count, which
    /// is 0 when none exist.
    /// </summary>
    public async Task<int> UpdateServiceLevelIssue(UpdateServiceLevelIssue request)
    {
        var query = new Query("ServiceLevelIssues")
            .AsUpdate(
                new {
                    request.ResponseTime,
                    request.FirstCallResolution,
                    SeverityID = request.SeverityIid,
                })
            .Where("IssueNbr", request.IssueIid);

        var compile = Compile(query);

        var slRows = await _connection.ExecuteAsync(compile.Sql, compile.NamedBindings);
        return slRows;
    }

    /// <summary>
    /// Deletes all SLA rows for the issue, not just the latest.
    /// </summary>
    public async Task RemoveServiceLevelIssue(int issueIid)
    {
        var query = new Query("ServiceLevelIssues")
            .Where("IssueNbr", issueIid)
            .AsDelete();

        var compile = Compile(query);
        await _connection.ExecuteAsync(compile.Sql, compile.NamedBindings);
    }

    public async Task<DateTime?> GetFirstResponseNoteDate(int issueNumber, string submittedById)
    {
        // Finds the earliest public note after submission that was not written by the submitter.
        // Returns null when no note qualifies.
        var query = new Query("Notes AS n")
            .SelectMin("n.NoteCreatedDate")
            .LeftJoin("Issues AS i", "i.IssueNbr", "n.IssueNbr")
            .Where("i.IssueNbr", issueNumber)
            .WhereNot("n.FirstNote", 1)
            .WhereNot("n.CreatedBy", submittedById)
            .WhereNot("n.NotePrivate", 1)
            .WhereRaw("LEFT(n.NoteText, 5) <> 'Clock'")
            .WhereRaw("LEFT(n.NoteText, 8) <> 'Time qty'")
            .WhereRaw("LEFT(n.NoteText, 9) <> 'Substatus'")
            .WhereRaw("LEFT(n.NoteText, 11) <> 'From Linked'")
            .WhereRaw("LEFT(n.NoteText, 20) <> 'Time entered on Task'")
            .WhereRaw("n.NoteCreatedDate >= DATEADD(SECOND, -1, i.SubmittedDate)");

        var compile = Compile(query);

        var queryResult = await _connection.QueryFirstOrDefaultAsync<DateTime?>(compile.Sql, compile.NamedBindings);

        return queryResult;
    }

    public async Task<double?> ExecuteFirstResponseCalculation(int issueNumber)
    {
        var parameters = new DynamicParameters();
        parameters.Add("@IssueNbr", issueNumber, System.Data.DbType.Int32, ParameterDirection.Input);
        parameters.Add("@TotTimeToRespMins", dbType: System.Data.DbType.Double, direction: ParameterDirection.Output);
        // The output parameter can only be read after the procedure has run. It is null if the
        // procedure leaves it unset.
        await _connection.ExecuteAsync("sp_slSLA_FirstResp_Calc", parameters, commandType: CommandType.StoredProcedure);
        return parameters.Get<double?>("@TotTimeToRespMins");
    }

    public async Task<IEnumerable<SlaCalcResult>> IssueSubmitSlaCalcQuery(SlaCalcRootFilter filter)
    {
        // AddAdvancedFilter receives AddSlaCalcFilters as the callback that turns each
        // SlaCalcFilter into conditions on the base query.
        var query = GetSlaCalcQuery()
            .AddAdvancedFilter(filter.Filter, AddSlaCalcFilters);

        var compile = Compile(query);
        return await _connection.QueryAsync<SlaCalcResult>(compile.Sql, compile.NamedBindings);
    }

    /// <summary>
    /// Distinct removes repeated agreement rows that the terms join can produce.
    /// </summary>
    private static Query GetSlaCalcQuery() => new Query("ServiceLevelAgreements AS sla")
        .Select(
            "sla.SLAID AS AgreementIid",
            "sla.SLID AS ServiceLevelIid",
            "sla.DefaultSeverityID AS DefaultSeverityIid",
            "slt.ResponseTime AS ResponseTime")
        .LeftJoin("ServiceLevelTerms AS slt", "slt.SLID", "sla.SLID")
        .Distinct();

    private static Query AddSlaCalcFilters(Query query, SlaCalcFilter filter)
    {
        // Each condition is chained with the filter's IsOr flag, so one filter's conditions are
        // combined either all with OR or all with AND.
        return query.DefaultStringFilter(filter.ClientType, "sla.ClientType", filter.IsOr)
            .DefaultIntFilter(filter.ClientIid, "sla.ClientID", filter.IsOr)
            .DefaultIntFilter(filter.ServiceLevelIid, "sla.SLID", filter.IsOr)
            .DefaultIntFilter(filter.ResponseTime, "slt.ResponseTime", filter.IsOr)
            .TodayIsWithinCoverage(filter.IsWithinCoverage, "sla.ServiceStartDate", "sla.ServiceEndDate", filter.IsOr)
            .SlaCalcSeverityFilter(filter, filter.IsOr);
    }

    /// <summary>
    /// Overwrites the response time on every SLA row for the issue.
    /// </summary>
    public async Task UpdateResponseTime(int issueIid, float responseTime)
    {
        var query = new Query("ServiceLevelIssues")
            .AsUpdate(
                new { ResponseTime = responseTime })
            .Where("IssueNbr", issueIid);

        var compile = Compile(query);
        await _connection.ExecuteAsync(compile.Sql, compile.NamedBindings);
    }
}
