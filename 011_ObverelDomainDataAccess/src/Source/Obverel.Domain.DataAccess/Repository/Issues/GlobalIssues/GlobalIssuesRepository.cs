/*
 * Reads and cascades global issues: a global issue is linked to child issues through
 * IssuesGlobalLinks, and changes made to it can be copied to those children. Link queries skip
 * child number 0 and the global issue's own number, so a self-link is never treated as a child.
 * Settings come from Parameters rows pivoted into one row of on-change and on-link flags.
 * UpdateChildIssues turns the fields a request supplies into one UPDATE whose OUTPUT rows report
 * old and new values per child. CloseChildIssues first updates the children's activity columns and
 * then calls sp_Issue_Close once for each child.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Issues.GlobalIssues.Interfaces;
using Obverel.Domain.Models.Issue.GlobalIssues;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;
using System.Text;

namespace Obverel.Domain.DataAccess.Repository.Issues.GlobalIssues {
    public class GlobalIssuesRepository : DapperRepository, IGlobalIssuesRepository {
        /// <summary>
        /// Selects the Parameters rows named like Global…OnChange or Global…OnLink and turns each
        /// value into a BIT, where a value that does not convert becomes 0. The PIVOT then turns
        /// those rows into one row with one column per listed setting name, so a setting that is
        /// not in this IN list is never returned.
        /// </summary>
        private const string _globalIssueSettingsSql = @"
            SELECT *
            FROM (
                SELECT
                    [p].[Parameter],
                    COALESCE(TRY_CONVERT(BIT, [p].[ParameterValue]), 0) AS [ParameterValue]
                FROM [Parameters] AS [p]
                WHERE [p].[Parameter] LIKE 'Global%OnChange'
                   OR [p].[Parameter] LIKE 'Global%OnLink'
            ) AS [t]
            PIVOT (
                MAX([t].[ParameterValue])
                FOR [t].[Parameter] IN (
                    [GlobalAddNoteOnChange],
                    [GlobalAddNoteOnLink],
                    [GlobalAssignedToOnChange],
                    [GlobalAssignedToOnLink],
                    [GlobalCloseIssueOnChange],
                    [GlobalCloseIssueOnLink],
                    [GlobalNextActionOnChange],
                    [GlobalNextActionOnLink],
                    [GlobalPriorityOnChange],
                    [GlobalPriorityOnLink],
                    [GlobalSubstatusOnChange],
                    [GlobalSubstatusOnLink],
                    [GlobalTypeOnChange],
                    [GlobalTypeOnLink]
                )
            ) AS [p];";
        /// <summary>
        /// Receives the pivoted row; Dapper maps columns to these properties by name, so each
        /// property name has to match a pivot column exactly.
        /// </summary>
        private class QueriedGlobalSettings {
            public bool GlobalAddNoteOnChange { get; set; }
            public bool GlobalAssignedToOnChange { get; set; }
            public bool GlobalCloseIssueOnChange { get; set; }
            public bool GlobalNextActionOnChange { get; set; }
            public bool GlobalPriorityOnChange { get; set; }
            public bool GlobalSubstatusOnChange { get; set; }
            public bool GlobalTypeOnChange { get; set; }
            public bool GlobalAddNoteOnLink { get; set; }
            public bool GlobalAssignedToOnLink { get; set; }
            public bool GlobalCloseIssueOnLink { get; set; }
            public bool GlobalNextActionOnLink { get; set; }
            public bool GlobalPriorityOnLink { get; set; }
            public bool GlobalSubstatusOnLink { get; set; }
            public bool GlobalTypeOnLink { get; set; }
        }

        public GlobalIssuesRepository(IDbConnection connection, ILogger<DapperRepository> logger) : base(connection, logger) { }

        /// <summary>
        /// True when the issue has at least one link row as a global issue and that issue's
        /// BypassGlobal is false.
        /// </summary>
        public async Task<bool> ShouldProcessGlobalIssue(int issueIid) {
            var query = new Query("IssuesGlobalLinks AS igl")
                .Join("Issues AS i", "igl.GlobalIssueNbr", "i.IssueNbr")
                .Where("igl.GlobalIssueNbr", issueIid)
                .WhereFalse("i.BypassGlobal")
                .SelectRaw("IIF(COUNT(*) > 0, 1, 0)");

            var sqlResult = Compile(query);
            var result = await _connection.ExecuteScalarAsync<bool>(sqlResult.Sql, sqlResult.NamedBindings);
            return result;
        }

        public async Task<GlobalIssueSettings> GetGlobalIssueSettings() {
            // QueryFirstOrDefaultAsync returns null when no row comes back; the null-conditional
            // reads below then make every flag false.
            var queriedSettings =
                await _connection.QueryFirstOrDefaultAsync<QueriedGlobalSettings>(_globalIssueSettingsSql);

            var settings = new GlobalIssueSettings() {
                WhenLinked = {
                    IssueType = queriedSettings?.GlobalTypeOnLink ?? false,
                    Priority = queriedSettings?.GlobalPriorityOnLink ?? false,
                    Substatus = queriedSettings?.GlobalSubstatusOnLink ?? false,
                    AssignedTo = queriedSettings?.GlobalAssignedToOnLink ?? false,
                    NextAction = queriedSettings?.GlobalNextActionOnLink ?? false,
                    AddNote = queriedSettings?.GlobalAddNoteOnLink ?? false,
                    Close = queriedSettings?.GlobalCloseIssueOnLink ?? false
                },
                OnChange = {
                    IssueType = queriedSettings?.GlobalTypeOnChange ?? false,
                    Priority = queriedSettings?.GlobalPriorityOnChange ?? false,
                    Substatus = queriedSettings?.GlobalSubstatusOnChange ?? false,
                    AssignedTo = queriedSettings?.GlobalAssignedToOnChange ?? false,
                    NextAction = queriedSettings?.GlobalNextActionOnChange ?? false,
                    AddNote = queriedSettings?.GlobalAddNoteOnChange ?? false,
                    Close = queriedSettings?.GlobalCloseIssueOnChange ?? false
                }
            };

            return settings;
        }


        /// <summary>
        /// For links (7→0), (7→7) and (7→12), a call with 7 returns only 12, because 0 and the
        /// issue's own number are filtered out.
        /// </summary>
        public async Task<IEnumerable<int>> GetChildIssueNumbers(int globalIssueIid) {
            var query = new Query("IssuesGlobalLinks AS igl")
                .Where("igl.GlobalIssueNbr", globalIssueIid)
                .WhereNotIn("igl.ChildIssueNbr", new List<int> { 0, globalIssueIid })
                .Select("igl.ChildIssueNbr AS ChildIssueIid");

            var sqlResult = Compile(query);
            var results = await _connection.QueryAsync<int>(sqlResult.Sql, sqlResult.NamedBindings);
            return results;
        }

        public Task<IEnumerable<GlobalIssueFields>> GetChildIssues(int globalIssueIid) {
            // The left join keeps children that have no ServiceLevelIssues row; their severity and
            // first-call fields then come back empty.
            var query = GetBaseIssueQuery()
                .Select("sli.{SeverityID AS SeverityIid, FirstCallResolution AS IsFirstCallResolution}")
                .Join("IssuesGlobalLinks AS igl", "i.IssueNbr", "igl.ChildIssueNbr")
                .LeftJoin("ServiceLevelIssues AS sli", "igl.ChildIssueNbr", "sli.IssueNbr")
                .Where("igl.GlobalIssueNbr", globalIssueIid)
                .WhereNotIn("igl.ChildIssueNbr", new List<int> { 0, globalIssueIid });

            var sqlResult = Compile(query);
            return _connection.QueryAsync<GlobalIssueFields>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        public Task<GlobalIssueFields> GetGlobalIssue(int globalIssueIid) {
            var query = GetBaseIssueQuery()
                .Where("i.IssueNbr", globalIssueIid);
            var sqlResult = Compile(query);
            // Gives null when the issue number is not found; Dapper throws if more than one row
            // matches.
            return _connection.QuerySingleOrDefaultAsync<GlobalIssueFields>(sqlResult.Sql, sqlResult.NamedBindings);
        }

        /// <summary>
        /// Builds the SET list from only the fields the request supplies, runs one UPDATE across
        /// all linked children and returns one response row per updated child.
        /// </summary>
        public async Task<IEnumerable<GlobalIssueCascadeResponse>> UpdateChildIssues(
            GlobalIssueCascadeRequest request,
            string initiatingUserId) {
            var fieldsToUpdate = GetIssueUpdateFields(request, initiatingUserId);
            // Nothing supplied means no update, so the database is not called and an empty list
            // comes back.
            if (fieldsToUpdate.Count == 0) return new List<GlobalIssueCascadeResponse>();

            var query = GenerateUpdateChildIssuesQuery(fieldsToUpdate);
            // Each dictionary key becomes a parameter with the same name, which matches the @Key
            // placeholders written into the SET list.
            var parameters = new DynamicParameters(fieldsToUpdate);
            parameters.Add("GlobalIssueNumber", request.GlobalIssueNumber);

            var results = await _connection.QueryAsync<GlobalIssueCascadeResponse>(query, parameters);
            return results;
        }

        /// <summary>
        /// Does not return until the bulk update and every per-child procedure call have finished,
        /// each as its own separate command.
        /// </summary>
        public async Task CloseChildIssues(int globalIssueIid, string initiatingUserId) {
            // One timestamp is used, so ActivityDate and SysMessageDate get the same value.
            var time = DateTime.Now;
            var query = new Query("Issues")
                .WhereIn("IssueNbr", ChildIssuesSubQuery(globalIssueIid))
                .AsUpdate(new {
                    IfDeleted = false,
                    ActivityBy = initiatingUserId,
                    ActivityDate = time,
                    SysMessageDate = time
                });
            var sqlResult = Compile(query);
            await _connection.ExecuteAsync(sqlResult.Sql, sqlResult.NamedBindings);

            // The child numbers are read after the update, using the same exclusions as the
            // subquery, and each child is then closed by its own sp_Issue_Close call with no close
            // date, solution, cause or substatus.
            foreach (var childIssueIid in await GetChildIssueNumbers(globalIssueIid)) {
                await _connection.ExecuteAsync("sp_Issue_Close", new {
                    UserID = initiatingUserId,
                    IssueNbr = childIssueIid,
                    CloseDate = (DateTime?)null,
                    IssueSolution = string.Empty,
                    CauseID = (int?)null,
                    SubstatusID = (int?)null
                }, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Maps each supplied request field to its Issues column; a field that is not supplied
        /// leaves its column unchanged.
        /// </summary>
        private static IDictionary<string, object> GetIssueUpdateFields(
            GlobalIssueCascadeRequest request,
            string initiatingUserId) {
            var now = DateTime.Now;
            var fieldsToUpdate = new Dictionary<string, object>();

            // The issue type value is stored as supplied, with no null-to-zero substitution.
            if (request.IssueTypeIid.HasValue) fieldsToUpdate["IssueTypeID"] = request.IssueTypeIid.Value;
            // For the four subtypes, the priority and the substatus, a value that is supplied but
            // null is written as 0. For example, SubType2Iid supplied as null sets IssueSubType2ID
            // to 0, while SubType2Iid not supplied leaves that column as it is.
            if (request.SubType1Iid.HasValue) fieldsToUpdate["IssueSubTypeID"] = request.SubType1Iid.Value ?? 0;
            if (request.SubType2Iid.HasValue) fieldsToUpdate["IssueSubType2ID"] = request.SubType2Iid.Value ?? 0;
            if (request.SubType3Iid.HasValue) fieldsToUpdate["IssueSubType3ID"] = request.SubType3Iid.Value ?? 0;
            if (request.SubType4Iid.HasValue) fieldsToUpdate["IssueSubType4ID"] = request.SubType4Iid.Value ?? 0;
            if (request.PriorityIid.HasValue) fieldsToUpdate["PriorityID"] = request.PriorityIid.Value ?? 0;
            if (request.SubstatusIid.HasValue) fieldsToUpdate["SubStatusID"] = request.SubstatusIid.Value ?? 0;
            // Reassigning also stamps AssignedDate with the current local time; the next-action
            // field below does the same with NextActionByDate.
            if (request.AssignedToIid.HasValue) {
                fieldsToUpdate["AssignedToIid"] = request.AssignedToIid.Value;
                fieldsToUpdate["AssignedDate"] = now;
            }

            if (request.NextActionIid.HasValue) {
                fieldsToUpdate["NextActionedToIid"] = request.NextActionIid.Value;
                fieldsToUpdate["NextActionByDate"] = now;
            }

            // ActivityBy and ActivityDate are added only when something else changed, so an empty
            // request stays at count 0 and UpdateChildIssues can skip the query.
            if (fieldsToUpdate.Count == 0) return fieldsToUpdate;

            // Every key added in this method is a fixed column name, because
            // GenerateUpdateChildIssuesQuery splices the keys into the SQL text as column and
            // parameter names.
            fieldsToUpdate["ActivityBy"] = initiatingUserId;
            fieldsToUpdate["ActivityDate"] = now;
            return fieldsToUpdate;
        }

        private static Query GetBaseIssueQuery() {
            // Aliases IssueNbr to IssueIid so the rows map onto GlobalIssueFields; the other
            // columns keep their own names.
            return new Query("Issues AS i")
                .Select(
                    "i.{IssueNbr AS IssueIid, IssueTypeID, IssueSubTypeID, IssueSubType2ID, IssueSubType3ID, IssueSubType4ID, PriorityID, SubStatusID, SubmittedByIid, AssignedToIid, NextActionedToIid}");
        }

        /// <summary>
        /// Uses the same child rule as the other link queries: links to number 0 and to the global
        /// issue itself are excluded.
        /// </summary>
        private static Query ChildIssuesSubQuery(int globalIssueIid) {
            return new Query("IssuesGlobalLinks")
                .Where("GlobalIssueNbr", globalIssueIid)
                .WhereNotIn("ChildIssueNbr", new List<int> { 0, globalIssueIid })
                .Select("ChildIssueNbr");
        }

        /// <summary>
        /// Builds a batch that declares a table variable, updates the children with OUTPUT INTO
        /// that variable and then selects from it. OUTPUT INTO followed by a SELECT also works on a
        /// table that has enabled triggers, where a plain OUTPUT clause is rejected.
        /// </summary>
        private static string GenerateUpdateChildIssuesQuery(IDictionary<string, object> fieldsToUpdate) {
            var sql = new StringBuilder();
            sql.AppendLine("DECLARE @OutputTable TABLE (");
            sql.AppendLine("    ChildIssueNumber INT,");
            sql.AppendLine("    OldAssignedToIid INT,");
            sql.AppendLine("    NewAssignedToIid INT,");
            sql.AppendLine("    AssignedDate DATETIME,");
            sql.AppendLine("    OldNextActionedToIid INT,");
            sql.AppendLine("    NewNextActionedToIid INT,");
            sql.AppendLine("    NextActionByDate DATETIME,");
            sql.AppendLine("    OldIssueTypeId INT,");
            sql.AppendLine("    NewIssueTypeId INT,");
            sql.AppendLine("    OldSubstatusId INT,");
            sql.AppendLine("    NewSubstatusId INT,");
            sql.AppendLine("    OldPriorityId INT,");
            sql.AppendLine("    NewPriorityId INT,");
            sql.AppendLine("    ShouldSuppressEmailNotifications BIT");
            sql.AppendLine(")");
            sql.AppendLine();

            sql.AppendLine("UPDATE [child] SET");
            // For the keys PriorityID, ActivityBy and ActivityDate this gives "[PriorityID] =
            // @PriorityID", "[ActivityBy] = @ActivityBy" and "[ActivityDate] = @ActivityDate",
            // joined by a comma and a newline, so the last line has no trailing comma.
            var fields = fieldsToUpdate
                .Select(field => $"    [{field.Key}] = @{field.Key}")
                .ToList();
            sql.AppendLine(string.Join($",{Environment.NewLine}", fields));

            // OUTPUT INTO has no column list here, so the 14 values are matched to @OutputTable's
            // 14 columns by position; adding or reordering one side needs the same change on the
            // other.
            sql.AppendLine("OUTPUT");
            sql.AppendLine("    INSERTED.[IssueNbr],");
            sql.AppendLine("    DELETED.[AssignedToIid] [OldAssignedToIid],");
            sql.AppendLine("    INSERTED.[AssignedToIid] [NewAssignedToIid],");
            sql.AppendLine("    INSERTED.[AssignedDate] [AssignedDate],");
            sql.AppendLine("    DELETED.[NextActionedToIid] [OldNextActionedToIid],");
            sql.AppendLine("    INSERTED.[NextActionedToIid] [NewNextActionedToIid],");
            sql.AppendLine("    INSERTED.[NextActionByDate] [NextActionByDate],");
            sql.AppendLine("    DELETED.[IssueTypeID] [OldIssueTypeId],");
            sql.AppendLine("    INSERTED.[IssueTypeID] [NewIssueTypeId],");
            sql.AppendLine("    DELETED.[SubStatusID] [OldSubstatusId],");
            sql.AppendLine("    INSERTED.[SubStatusID] [NewSubstatusId],");
            sql.AppendLine("    DELETED.[PriorityID] [OldPriorityId],");
            sql.AppendLine("    INSERTED.[PriorityID] [NewPriorityId],");
            // A NULL NoEmail is reported as 0, so ShouldSuppressEmailNotifications is never null.
            sql.AppendLine("    ISNULL(INSERTED.[NoEmail], 0) [ShouldSuppressEmailNotifications]");
            sql.AppendLine("INTO @OutputTable");

            sql.AppendLine("FROM [Issues] [child]");
            sql.AppendLine("INNER JOIN [IssuesGlobalLinks] [igl] ON [child].[IssueNbr] = [igl].[ChildIssueNbr]");
            sql.AppendLine("WHERE [igl].[GlobalIssueNbr] = @GlobalIssueNumber");
            // Matches the exclusions in ChildIssuesSubQuery, so the update touches the same
            // children that the read and close methods see.
            sql.AppendLine("    AND [igl].[ChildIssueNbr] NOT IN (0, @GlobalIssueNumber)");
            sql.AppendLine();

            // Returns one row per updated child, and the column names line up with the
            // table-variable columns.
            sql.AppendLine("SELECT * FROM @OutputTable");

            return sql.ToString();
        }
    }
}
