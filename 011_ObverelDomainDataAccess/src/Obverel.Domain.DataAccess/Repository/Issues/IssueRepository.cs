/*
 * Reads and writes issue data over a Dapper connection, building most SQL with SqlKata queries
 * that the base repository compiles and running the rest as raw text or stored procedures. Search
 * combines the base issue query with an optional description, advanced filters, visibility and
 * paging. It maps each dynamic row to a ViewIssue by reflection, then loads UDF values for the
 * whole page in one more query. Per-user access checks run sp_allowedissuenbrs_gen, which fills a
 * global temp table whose name carries a caller-supplied id, and then query that table by name.
 * Updates write only the values that were supplied, and attachment changes are logged to
 * IssueAuditHistory.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.QueryBuilder.Issues;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update;
using Obverel.Domain.DataAccess.Repository.Issues.Visibility;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Issues;

/// <summary>
/// Reads and updates issues (table Issues) for search, authorization, bulk updates and the issue's UDF definitions.
/// </summary>
public class IssueRepository : DapperRepository, IIssueRepository
{
    /// <summary>
    /// The {0} placeholder is filled by string.Format with a temp id, so the proc's global temp
    /// table ##AllowedIssueNbrs&lt;id&gt; can be named in the SQL. The batch returns 1 when that
    /// table has any row, then drops it. Global temp tables are shared across sessions, so each
    /// call needs its own id.
    /// </summary>
    private const string _allowedIssuesSql = """
            EXEC sp_allowedissuenbrs_gen @UserId = @userId, @TempId = @tempId, @IssueNbr = @issueNbr;
            SELECT CASE WHEN EXISTS(SELECT IssueNbr FROM [##AllowedIssueNbrs{0}]) THEN 1 ELSE 0 END;
            IF OBJECT_ID('tempdb..##AllowedIssueNbrs{0}') IS NOT NULL DROP TABLE [##AllowedIssueNbrs{0}];
        """;

    /// <summary>
    /// The proc's result set is captured through a table variable so that a single RecordFound bit
    /// comes back; FilterIssuesByVisibility reads a true bit as access that exists only through the
    /// distribution list.
    /// </summary>
    private const string _accessOnlyByDistributionListSql = """
            DECLARE @AccessOnlyByDistributionList TABLE (RecordFound BIT);
            INSERT INTO @AccessOnlyByDistributionList
                EXEC sp_EmailNotification_Chk @UserId = @userId, @IssueNbr = @issueNbr;
            SELECT RecordFound FROM @AccessOnlyByDistributionList;
        """;

    /// <summary>
    /// The Type column is fixed to 'Attachments'; each caller decides what goes into the old and
    /// new values.
    /// </summary>
    private const string _insertAttachmentAuditSql = """
            INSERT INTO IssueAuditHistory (IssueNbr, Type, OldValue, NewValue, ModifiedBy)
            VALUES (@issueNbr, 'Attachments', @oldValue, @newValue, @userId)
        """;

    /// <summary>
    /// Used only to recalculate issue hours in UpdateIssueHours.
    /// </summary>
    private readonly IIssueSaveRepository _issueSaveRepository;

    public IssueRepository(IDbConnection connection, ILogger<IssueRepository> logger, IIssueSaveRepository issueSaveRepository)
        : base(connection, logger)
    {
        _issueSaveRepository = issueSaveRepository;
    }

    /// <summary>
    /// Runs one paged query and takes the total count from the same result, so a search costs one
    /// round trip, plus one more when UDFs are requested.
    /// </summary>
    public async Task<Paged<ViewIssue>> Search(AdvancedIssueRootFilter filter, IssueVisibilitySettings visibilitySettings)
    {
        var featureState = visibilitySettings.FeatureVisibility;
        // With IncludeDescription, the description is the first note (FirstNote = 1) with its
        // NotesMore parts appended in DisplayOrder; a note stored as 'Hel', 'lo' and ' world'
        // reads 'Hello world'. TOP 1 keeps the subquery scalar if more than one note is flagged as
        // first.
        var issuesQuery = IssuesQueryBuilder.GetIssueBaseQuery(featureState)
            .When(filter.Properties.IncludeDescription, q => q.SelectRaw(
                "(SELECT TOP 1 CONCAT(n.NoteText, (SELECT STRING_AGG(nm.NoteText, '') WITHIN GROUP (ORDER BY nm.DisplayOrder) FROM NotesMore AS nm WHERE nm.NoteID = n.NoteID)) " +
                "FROM Notes AS n WHERE n.IssueNbr = Issues.IssueNbr AND n.FirstNote = 1) AS Description"))
            .AddAdvancedFilters(filter.Filter, featureState)
            .WithIssueVisibility(visibilitySettings);

        // Paging uses the maps from GetSortMappings so that referenced-entity sorts order by their
        // name columns; the user id is passed for the visibility part of the compile.
        var query = CompileWithIssueVisibility(issuesQuery.AddPaging(filter, GetSortMappings()), visibilitySettings.UserDetails.UserId);
        // Rows stay dynamic because their columns depend on the feature state and options; each
        // Dapper row is read as a dictionary keyed by column name.
        var rows = (await _connection.QueryAsync(query.Sql, query.NamedBindings))
            .Cast<IDictionary<string, object>>()
            .ToList();

        // Rows without an IssueNumber are not mapped, but they still count toward rows.Count and
        // may still carry TotalItems.
        var issues = rows.Where(row => row["IssueNumber"] is not null).Select(MapIssue).ToList();
        if (filter.Properties.IncludeUdfs && issues.Count > 0)
        {
            await AttachUdfs(issues);
        }

        // The total is read from the first row's TotalItems column; with no rows the total is 0.
        return new Paged<ViewIssue>(rows.Count == 0 ? 0 : Convert.ToInt32(rows[0]["TotalItems"]), issues);
    }

    public async Task<BasicIssue> GetIssue(int issueNumber)
    {
        // QueryFirstOrDefault gives null when the issue number does not exist.
        var query = Compile(GetBasicIssueQuery().Where("i.IssueNbr", issueNumber));
        return await _connection.QueryFirstOrDefaultAsync<BasicIssue>(query.Sql, query.NamedBindings);
    }

    public async Task<BasicIssue> GetIssueForNote(int noteId)
    {
        // Resolves the issue that owns the note; the result is null when the note id matches
        // nothing.
        var query = Compile(GetBasicIssueQuery()
            .Join("Notes AS n", "n.IssueNbr", "i.IssueNbr")
            .Where("n.NoteID", noteId));
        return await _connection.QueryFirstOrDefaultAsync<BasicIssue>(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// An upload logs an empty old value and the file names as the new value.
    /// </summary>
    public Task AddAttachmentUploadLogEntryForIssue(PrivateableAttachmentInput attachmentInput, string userID, string attachmentFileNames) =>
        AddAttachmentAudit(attachmentInput.EntityId, userID, string.Empty, attachmentFileNames);

    /// <summary>
    /// A privacy change logs the names as the old value and, for example, 'a.pdf (Private)' as the
    /// new value.
    /// </summary>
    public Task AddAttachmentPrivacySetLogEntryForIssue(PrivateableAttachmentInput attachmentInput, string userID, string attachmentFileNames) =>
        AddAttachmentAudit(attachmentInput.EntityId, userID, attachmentFileNames,
            $"{attachmentFileNames} ({(attachmentInput.IsPrivate ? "Private" : "Public")})");

    /// <summary>
    /// A deletion logs the file name as the old value and an empty new value.
    /// </summary>
    public Task AddAttachmentDeleteLogEntryForIssue(PrivateableAttachmentInput attachmentInput, string userID, string attachmentFileName) =>
        AddAttachmentAudit(attachmentInput.EntityId, userID, attachmentFileName, string.Empty);

    public async Task UpdateIssue(int issueNumber, UpdatedIssueValues newIssueValues, string currentUser)
    {
        // Only values that were set become columns, so a null in UpdatedIssueValues leaves that
        // column unchanged; the dictionary then goes through AddActivityBy with the current user
        // before the update is built.
        var values = new Dictionary<string, object>();
        AddIfSet(values, "RequiredByDate", newIssueValues.RequiredByDate);
        AddIfSet(values, "TargetDate", newIssueValues.TargetDate);
        AddIfSet(values, "ClassId", newIssueValues.ClassId);
        AddIfSet(values, "PriorityId", newIssueValues.PriorityId);
        AddIfSet(values, "SubStatusId", newIssueValues.SubStatusId);
        AddIfSet(values, "NextActionedToIid", newIssueValues.NextActionedToIid);
        AddIfSet(values, "AssignedToIid", newIssueValues.AssignedToIid);
        AddIfSet(values, "LocationIid", newIssueValues.LocationIid);

        var update = Compile(new Query("Issues")
            .Where("IssueNbr", issueNumber)
            .AsUpdate(values.AddActivityBy(currentUser)));
        await _connection.ExecuteAsync(update.Sql, update.NamedBindings);

        // Closing runs after the field update, through sp_Issue_Close with no close date, solution
        // or cause, and passes the new SubStatusId, which may be null.
        if (newIssueValues.ShouldCloseIssue)
        {
            await _connection.ExecuteAsync("sp_Issue_Close", new
            {
                UserID = currentUser,
                IssueNbr = issueNumber,
                CloseDate = (DateTime?)null,
                IssueSolution = string.Empty,
                CauseID = (int?)null,
                SubstatusID = newIssueValues.SubStatusId
            }, commandType: CommandType.StoredProcedure);
        }
    }

    /// <summary>
    /// BETWEEN includes both bounds, so the range 100 to 200 also returns issues 100 and 200 when
    /// the user submitted them.
    /// </summary>
    public async Task<IEnumerable<int>> GetIssueNumbersBetweenBoundsWhereUserIsSubmitter(string user, int lowerBound, int upperBound)
    {
        var query = Compile(new Query("Issues AS i")
            .Join("Users AS u", "u.UserNbr", "i.SubmittedByIid")
            .Where("u.UserID", user)
            .WhereBetween("i.IssueNbr", lowerBound, upperBound)
            .Select("i.IssueNbr"));
        return await _connection.QueryAsync<int>(query.Sql, query.NamedBindings);
    }

    /// <summary>
    /// Checks one issue at a time, at one or two round trips per issue, and keeps the input order;
    /// a number listed twice is checked twice and can appear twice in the result.
    /// </summary>
    public async Task<IEnumerable<int>> FilterIssuesByVisibility(IList<int> issueNumbers, string currentUser, bool includeEmail = true)
    {
        var visible = new List<int>();
        foreach (var issueNbr in issueNumbers)
        {
            // A fresh 32-character GUID without hyphens names this check's temp table; it is
            // formatted into the SQL text because a table name cannot be passed as a parameter.
            var tempId = Guid.NewGuid().ToString("N");
            var isAllowed = await _connection.QueryFirstOrDefaultAsync<bool>(
                string.Format(_allowedIssuesSql, tempId), new { userId = currentUser, tempId, issueNbr });

            // When distribution-list access must not count, an allowed issue is dropped if the
            // user reaches it only that way.
            if (isAllowed && !includeEmail)
            {
                isAllowed = !await _connection.QueryFirstOrDefaultAsync<bool>(
                    _accessOnlyByDistributionListSql, new { userId = currentUser, issueNbr });
            }

            if (isAllowed)
            {
                visible.Add(issueNbr);
            }
        }

        return visible;
    }

    /// <summary>
    /// Both conditions must hold: the issue is the global side of a link, and its own GlobalViewID
    /// is non-zero, with NULL treated as 0.
    /// </summary>
    public async Task<bool> IsGlobalIssue(int issueNbr)
    {
        return await _connection.ExecuteScalarAsync<bool>(@"
            SELECT CASE WHEN EXISTS (SELECT GlobalIssueNbr FROM IssuesGlobalLinks WHERE GlobalIssueNbr = @issueNbr)
                AND EXISTS (SELECT GlobalViewID FROM Issues WHERE ISNULL(GlobalViewID, 0) <> 0 AND IssueNbr = @issueNbr)
                THEN 1 ELSE 0 END", new { issueNbr });
    }

    /// <summary>
    /// Rows that link an issue to itself are skipped; a null result means no other global issue is
    /// linked as its parent.
    /// </summary>
    public async Task<int?> GetGlobalIssueNumber(int childIssueNbr)
    {
        return await _connection.QueryFirstOrDefaultAsync<int?>(@"
            SELECT GlobalIssueNbr FROM IssuesGlobalLinks
            WHERE ChildIssueNbr = @childIssueNbr AND GlobalIssueNbr <> ChildIssueNbr", new { childIssueNbr });
    }

    /// <summary>
    /// Counts the organization's open issues that also appear in the user's allowed-issue table.
    /// The proc call, the count and the drop run as one batch, with the GUID placed in the text as
    /// the table name.
    /// </summary>
    public async Task<int> GetCountOfOpenIssuesForOrganization(string userId, int orgId)
    {
        var tempId = Guid.NewGuid().ToString("N");
        return await _connection.ExecuteScalarAsync<int>($@"
            EXEC sp_allowedissuenbrs_gen @UserId = @userId, @TempId = @tempId, @IssueNbr = 0;
            SELECT COUNT(*) FROM Issues AS i
                INNER JOIN [##AllowedIssueNbrs{tempId}] AS a ON a.IssueNbr = i.IssueNbr
                WHERE i.OrganizationID = @orgId AND i.IsOpen = 1;
            IF OBJECT_ID('tempdb..##AllowedIssueNbrs{tempId}') IS NOT NULL DROP TABLE [##AllowedIssueNbrs{tempId}];",
            new { userId, tempId, orgId });
    }

    /// <summary>
    /// A single id goes through the same distinct-count check as a list.
    /// </summary>
    public async Task<bool> DoesExist(int id) => await DoAllExist(new List<int> { id });

    /// <summary>
    /// Null or empty input returns false. Duplicates are removed before counting: for [5, 5, 7] the
    /// result is true when issues 5 and 7 both exist, because the count of 2 equals the distinct
    /// count.
    /// </summary>
    public async Task<bool> DoAllExist(List<int> issueNumbers)
    {
        if (issueNumbers == null || issueNumbers.Count == 0)
            return false;

        var distinct = issueNumbers.Distinct().ToList();
        var query = Compile(new Query("Issues").AsCount().WhereIn("IssueNbr", distinct));
        return await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings) == distinct.Count;
    }

    /// <summary>
    /// True when at least one open issue still uses the type.
    /// </summary>
    public async Task<bool> DoOpenIssuesReferenceIssueType(int issueTypeId)
    {
        var query = Compile(new Query("Issues").AsCount().Where("IssueTypeId", issueTypeId).WhereTrue("IsOpen"));
        return await _connection.ExecuteScalarAsync<int>(query.Sql, query.NamedBindings) > 0;
    }

    /// <summary>
    /// An empty filter returns all definitions, in the default order.
    /// </summary>
    public async Task<IEnumerable<UdfDefinition>> GetUdfDefinitions() => await SearchUdfDefinitions(new AdvancedUdfDefinitionFilter());

    public async Task<IEnumerable<UdfDefinition>> SearchUdfDefinitions(AdvancedUdfDefinitionFilter filter)
    {
        // Sort options are resolved to [UDFields] column names through this map.
        var sortMappings = new Dictionary<UdfDefinitionsSortOptions, string> { { UdfDefinitionsSortOptions.Iid, "u.UDFieldsID" }, { UdfDefinitionsSortOptions.Name, "u.DisplayName" }, { UdfDefinitionsSortOptions.IsPrivate, "u.Private" } };
        var query = Compile(new Query("UDFields AS u")
            .Select("u.UDFieldsID AS Id", "u.DisplayName", "u.UDFKeyID AS Type", "u.Private AS IsPrivate")
            .AddAdvancedFilter(filter.Filter, AddUdfDefinitionFilters)
            .Sort(filter.Sorts, sortMappings));
        var definitions = (await _connection.QueryAsync<IssueUdfBasicDefinition>(query.Sql, query.NamedBindings)).ToList();

        // Only List and MultiSelect definitions have options, so the second query runs only when
        // at least one of them exists; Dapper expands @listIds into an IN list.
        var listIds = definitions.Where(d => d.Type is UdfType.List or UdfType.MultiSelect).Select(d => d.Id).ToList();
        var options = listIds.Count == 0
            ? []
            : (await _connection.QueryAsync<(int FieldId, int Id, string Value, int DisplayOrder, bool IsActive)>(
                "SELECT UDFieldsID, UDListID, DisplayName, DisplayOrder, Active FROM UDListData WHERE UDFieldsID IN @listIds ORDER BY DisplayOrder",
                new { listIds })).ToList();

        // Display names are decoded from the legacy doubled-apostrophe HTML form; definitions of
        // any other type are returned as the loaded object itself.
        return definitions.Select(d =>
        {
            d.DisplayName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(d.DisplayName);
            if (d.Type is not (UdfType.List or UdfType.MultiSelect))
                return (UdfDefinition)d;

            // List types need an object of the list subclass, so the four basic fields are copied
            // over and the options are attached by field id, keeping the DisplayOrder order from
            // the query.
            IssueListUdfDefinition list = d.Type == UdfType.MultiSelect ? new IssueMultiSelectListUdfDefinition() : new IssueListUdfDefinition();
            (list.Id, list.DisplayName, list.Type, list.IsPrivate) = (d.Id, d.DisplayName, d.Type, d.IsPrivate);
            list.Options = options.Where(o => o.FieldId == d.Id).Select(o => new IssueListUdfOption
            {
                Id = o.Id,
                Value = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(o.Value),
                DisplayOrder = o.DisplayOrder,
                IsActive = o.IsActive
            }).ToList();
            return list;
        }).ToList();
    }

    /// <summary>
    /// The given name runs as a stored procedure with the parameters UserId and Day.
    /// </summary>
    public async Task<IEnumerable<T>> ExecuteStoredProcedureAsyncForReminderInteractor<T>(string storedProcedureName, string userId, DateTime day)
    {
        return await _connection.QueryAsync<T>(storedProcedureName, new { UserId = userId, Day = day }, commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Each user-issue pair is joined once even when the user holds several roles on it, and each
    /// SUM counts open issues for one role. A user with no issues gets zeros through the LEFT JOIN.
    /// An unknown user id still yields one row with NULL sums, since there is no GROUP BY.
    /// </summary>
    public async Task<IEnumerable<T>> GetUserIssueCounts<T>(string userId)
    {
        return await _connection.QueryAsync<T>(@"
            SELECT
                SUM(CASE WHEN i.IsOpen = 1 AND i.AssignedToIid = u.UserNbr THEN 1 ELSE 0 END) AS AssignedToCount,
                SUM(CASE WHEN i.IsOpen = 1 AND i.NextActionedToIid = u.UserNbr THEN 1 ELSE 0 END) AS NextActionCount,
                SUM(CASE WHEN i.IsOpen = 1 AND i.SubmittedByIid = u.UserNbr THEN 1 ELSE 0 END) AS SubmittedCount
            FROM Users AS u
                LEFT JOIN Issues AS i ON u.UserNbr IN (i.AssignedToIid, i.NextActionedToIid, i.SubmittedByIid)
            WHERE u.UserID = @userId", new { userId });
    }

    /// <summary>
    /// Unless the user is a system administrator, the proc first builds the allowed-issue table
    /// named by temporaryTableId for queryText to read. The query then receives UserId, Status,
    /// OrganizationId, IsAgent and TempId.
    /// </summary>
    public async Task<IEnumerable<T>> ExecuteParameterizedStoredProcedureDependingOnAllowedIssueNumbersPrecedentResultAsync<T>(
        string queryText,
        string userId,
        string statusText,
        int organizationId,
        bool isUserAnAgent,
        string temporaryTableId,
        bool isUserSysAdmin)
    {
        if (!isUserSysAdmin)
        {
            await _connection.ExecuteAsync("sp_allowedissuenbrs_gen",
                new { UserId = userId, TempId = temporaryTableId, IssueNbr = 0 }, commandType: CommandType.StoredProcedure);
        }

        return await _connection.QueryAsync<T>(queryText, new
        {
            UserId = userId,
            Status = statusText,
            OrganizationId = organizationId,
            IsAgent = isUserAnAgent,
            TempId = temporaryTableId
        });
    }

    /// <summary>
    /// Returns open issues where the user has an incomplete task that fnAvailableIssueTasks reports
    /// as available.
    /// </summary>
    public Task<IEnumerable<T>> GetIssuesByTaskAvailable<T>(string userId, string sortPropertyName) =>
        QueryIssueList<T>(sortPropertyName, q => q.WhereExists(new Query("IssuesTasks AS it")
            .WhereColumns("it.IssueNbr", "=", "i.IssueNbr")
            .WhereColumns("it.AssignedToIid", "=", "u.UserNbr")
            .WhereNull("it.CompletedDate")
            .WhereRaw("EXISTS (SELECT 1 FROM dbo.fnAvailableIssueTasks([i].[IssueNbr], 0, 0) AS f WHERE f.IssuesTasksID = [it].[IssuesTasksID] AND f.IsTaskAvailable = 1)")), userId);

    /// <summary>
    /// Returns open issues where the user has any incomplete task, available or not.
    /// </summary>
    public Task<IEnumerable<T>> GetIssuesByTaskAssigned<T>(string userId, string sortPropertyName) =>
        QueryIssueList<T>(sortPropertyName, q => q.WhereExists(new Query("IssuesTasks AS it")
            .WhereColumns("it.IssueNbr", "=", "i.IssueNbr")
            .WhereColumns("it.AssignedToIid", "=", "u.UserNbr")
            .WhereNull("it.CompletedDate")), userId);

    /// <summary>
    /// Returns open issues where the user is the assignee, next actioner, submitter or enterer. The
    /// ORs are grouped inside one Where, so the open-issue filter still applies to all four.
    /// </summary>
    public Task<IEnumerable<T>> GetIssuesByKeyUserAndStatus<T>(string userId, string sortPropertyName) =>
        QueryIssueList<T>(sortPropertyName, q => q.Where(w => w
            .WhereColumns("i.AssignedToIid", "=", "u.UserNbr")
            .OrWhereColumns("i.NextActionedToIid", "=", "u.UserNbr")
            .OrWhereColumns("i.SubmittedByIid", "=", "u.UserNbr")
            .OrWhereColumns("i.EnteredByIid", "=", "u.UserNbr")), userId);

    public Task UpdateIssueHours(int issueIid) => _issueSaveRepository.UpdateHoursOnIssue(issueIid);

    /// <summary>
    /// Sets only ActivityBy and ActivityDate, with the date supplied by the caller.
    /// </summary>
    public async Task UpdateActivityStatus(int issueIid, string activityByUserId, DateTime activityDate)
    {
        var update = Compile(new Query("Issues")
            .Where("IssueNbr", issueIid)
            .AsUpdate(new { ActivityBy = activityByUserId, ActivityDate = activityDate }));
        await _connection.ExecuteAsync(update.Sql, update.NamedBindings);
    }

    /// <summary>
    /// Users is joined on the user id alone, giving one u row that the conditions compare with i
    /// columns. Every list is limited to open issues and sorted by the given name, or by
    /// IssueNumber when none is given.
    /// </summary>
    private async Task<IEnumerable<T>> QueryIssueList<T>(string sortPropertyName, Func<Query, Query> condition, string userId)
    {
        var query = Compile(condition(new Query("Issues AS i")
                .Join("Users AS u", j => j.WhereRaw("[u].[UserID] = ?", userId))
                .Select("i.IssueNbr AS IssueNumber", "i.IssueDescription AS Subject", "i.SubmittedDate", "i.ActivityDate", "i.RequiredByDate", "i.TargetDate")
                .WhereTrue("i.IsOpen"))
            .OrderBy(string.IsNullOrWhiteSpace(sortPropertyName) ? "IssueNumber" : sortPropertyName));
        return await _connection.QueryAsync<T>(query.Sql, query.NamedBindings);
    }

    private async Task AddAttachmentAudit(int issueNbr, string userId, string oldValue, string newValue)
    {
        await _connection.ExecuteAsync(_insertAttachmentAuditSql, new { issueNbr, userId, oldValue, newValue });
    }

    /// <summary>
    /// A null value adds nothing, which is how UpdateIssue skips unset columns.
    /// </summary>
    private static void AddIfSet<T>(IDictionary<string, object> values, string column, T? value) where T : struct
    {
        if (value.HasValue)
            values.Add(column, value.Value);
    }

    /// <summary>
    /// Column aliases here, such as IssueNumber and Substatus, are the names Dapper matches when it
    /// fills BasicIssue.
    /// </summary>
    private static Query GetBasicIssueQuery() =>
        new Query("Issues AS i")
            .Select("i.IssueNbr AS IssueNumber", "i.SubStatusId AS Substatus", "i.NextActionedToIid", "i.AssignedToIid",
                "i.IssueTypeId", "i.IsOpen", "i.OrganizationId", "i.SubmittedByIid", "i.EnteredByIid", "i.ClassID",
                "i.LocationIid", "i.ActivityDate");

    /// <summary>
    /// The name filter encodes its value the same way names are decoded elsewhere, so it compares
    /// against the stored form; IsOr decides how the four filters combine.
    /// </summary>
    private static Query AddUdfDefinitionFilters(Query query, UdfDefinitionsFilter filter) =>
        query
            .DefaultIntFilter(filter.Iid, "u.UDFieldsID", filter.IsOr)
            .DefaultStringFilter(filter.Name, "u.DisplayName", LegacyEncoding.StringAsDoubledApostropheHtml.Encode, filter.IsOr)
            .DefaultBooleanFilter(filter.IsPrivate, "u.Private", filter.IsOr)
            .DefaultEnumFilter(filter.Type, "u.UDFKeyID", filter.IsOr);

    /// <summary>
    /// Sort options named after a referenced-entity property of ViewIssue sort by that entity's
    /// name column, so an option X maps to 'XName'. Four options are then set explicitly,
    /// overwriting any entry derived for them.
    /// </summary>
    private static Dictionary<AdvancedIssueSortOptions, string> GetSortMappings()
    {
        var referenced = typeof(ViewIssue).GetProperties()
            .Where(p => p.PropertyType == typeof(ReferencedEntityIntId) || p.PropertyType == typeof(ReferencedEntityStringId))
            .Select(p => p.Name)
            .ToHashSet();

        var mappings = Enum.GetValues<AdvancedIssueSortOptions>()
            .Where(o => referenced.Contains(o.ToString()))
            .ToDictionary(o => o, o => o + "Name");
        mappings[AdvancedIssueSortOptions.ClosedBy] = "ClosedByUserName";
        mappings[AdvancedIssueSortOptions.ReopenedBy] = "ReopenedByUserName";
        mappings[AdvancedIssueSortOptions.LastActivityBy] = "LastActivityByUserName";
        mappings[AdvancedIssueSortOptions.NextActionByDate] = "NextActionDate";
        return mappings;
    }

    /// <summary>Builds the issue from the flat row: a referenced entity X comes as the columns XName, XIid and XId.</summary>
    private static ViewIssue MapIssue(IDictionary<string, object> row)
    {
        var issue = new ViewIssue();
        // Only writable properties are filled; a column that is missing or NULL leaves the
        // property at its default.
        foreach (var property in typeof(ViewIssue).GetProperties().Where(p => p.CanWrite))
        {
            // A referenced entity is created only when its Iid column is present and not NULL; its
            // Id is converted to an int or kept as a string, depending on the property type.
            if (property.PropertyType == typeof(ReferencedEntityIntId) || property.PropertyType == typeof(ReferencedEntityStringId))
            {
                if (row.TryGetValue(property.Name + "Iid", out var iid) && iid is not null)
                {
                    var name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(row[property.Name + "Name"] as string);
                    var id = row[property.Name + "Id"];
                    property.SetValue(issue, property.PropertyType == typeof(ReferencedEntityIntId)
                        ? new ReferencedEntityIntId(name, Convert.ToInt32(id), Convert.ToInt32(iid))
                        : new ReferencedEntityStringId(name, id?.ToString(), Convert.ToInt32(iid)));
                }
            }
            else if (row.TryGetValue(property.Name, out var value) && value is not null)
            {
                // Nullable types are unwrapped first. Enums accept either a name, matched ignoring
                // case, or a number; all other values go through Convert.ChangeType.
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(issue, type.IsEnum
                    ? value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, value)
                    : Convert.ChangeType(value, type));
            }
        }

        // Text fields are decoded from the legacy doubled-apostrophe HTML form after mapping.
        issue.Subject = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(issue.Subject);
        issue.Solution = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(issue.Solution);
        issue.Description = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(issue.Description);
        return issue;
    }

    private async Task AttachUdfs(List<ViewIssue> issues)
    {
        // Loads the UDF values for all issues of the page in one query and groups them by issue
        // number. The lookup returns an empty group for an issue without values, so every issue
        // still gets an IssueUdfs with empty lists.
        var query = Compile(IssuesQueryBuilder.GetIssueUdfBaseQuery().WhereIn("udid.IssueNbr", issues.Select(i => i.IssueNumber)));
        var udfRows = (await _connection.QueryAsync<IssueUdfRow>(query.Sql, query.NamedBindings)).ToLookup(r => r.IssueNbr);

        foreach (var issue in issues)
        {
            var rows = udfRows[issue.IssueNumber].ToList();
            // Fills the fields shared by all UDF kinds; UdfId and UdfIid both take the row's
            // UdfId.
            T Udf<T>(IssueUdfRow r, T udf) where T : Udf
            {
                (udf.UdfId, udf.UdfIid, udf.IsPrivate, udf.Name) = (r.UdfId, r.UdfId, r.IsPrivate, LegacyEncoding.StringAsDoubledApostropheHtml.Decode(r.DisplayName));
                return udf;
            }
            // Type is an int column, so it is compared with the enum's numeric value.
            IEnumerable<IssueUdfRow> OfType(UdfType type) => rows.Where(r => r.Type == (int)type);
            string Text(IssueUdfRow r) => LegacyEncoding.StringAsDoubledApostropheHtml.Decode(r.ValueString);

            // Each kind reads its own value column. A List value is null when UDListID is NULL;
            // otherwise it uses the list id as both Id and Iid.
            issue.Udfs = new IssueUdfs
            {
                Text = OfType(UdfType.Text).Select(r => Udf(r, new TextUdf { Value = Text(r) })).ToList(),
                LargeText = OfType(UdfType.LargeText).Select(r => Udf(r, new TextUdf { Value = Text(r) })).ToList(),
                Hyperlink = OfType(UdfType.Hyperlink).Select(r => Udf(r, new HyperlinkUdf { Value = Text(r) })).ToList(),
                List = OfType(UdfType.List).Select(r => Udf(r, new ListUdf
                {
                    Value = r.UDListID is null ? null : new ReferencedEntityIntId(LegacyEncoding.StringAsDoubledApostropheHtml.Decode(r.UDFListName), r.UDListID.Value, r.UDListID.Value)
                })).ToList(),
                Date = OfType(UdfType.Date).Select(r => Udf(r, new BasicUdf<DateTime> { Value = r.ValueDate })).ToList(),
                Decimal = OfType(UdfType.Decimal).Select(r => Udf(r, new BasicUdf<double> { Value = r.ValueDecimal })).ToList(),
                Number = OfType(UdfType.Number).Select(r => Udf(r, new BasicUdf<int> { Value = r.ValueNumber })).ToList(),
                YesNo = OfType(UdfType.YesNo).Select(r => Udf(r, new BasicUdf<bool> { Value = r.ValueYesNo })).ToList()
            };
        }
    }

    /// <summary>
    /// Dapper row for the UDF value query; the value columns are nullable, and AttachUdfs reads
    /// only the one that matches Type.
    /// </summary>
    private class IssueUdfRow
    {
        public int IssueNbr { get; set; }
        public int UdfId { get; set; }
        public bool IsPrivate { get; set; }
        public int Type { get; set; }
        public string DisplayName { get; set; }
        public string ValueString { get; set; }
        public DateTime? ValueDate { get; set; }
        public int? ValueNumber { get; set; }
        public double? ValueDecimal { get; set; }
        public bool? ValueYesNo { get; set; }
        public string UDFListName { get; set; }
        public int? UDListID { get; set; }
    }
}
