/*
 * Stores the base filters of an issue hub tab. Each filter has one parent row in IssueHubFilters,
 * keyed by tab, column id and IsUdf. It can also have one row in each typed value table: string,
 * integer, double range, date, integer range and yes/no. SaveBaseFiltersForTab upserts each parent
 * row and keeps the returned id. It then upserts only the value kinds that carry data, and finally
 * deletes this tab's parent rows that were not part of the save. DeleteUserDefinedFieldFilters
 * removes the parent rows of one user-defined field. It then clears, table by table, every value
 * row whose parent filter is gone. All statements run one after another on the injected
 * connection.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.IssueHub;


public class IssueHubFiltersRepository(
    IDbConnection connection,
    ILogger<IssueHubFiltersRepository> logger) : DapperRepository(connection, logger), IIssueHubFiltersRepository
{
    /// <summary>
    /// OUTPUT INSERTED.Id yields the row id on both branches, because after an UPDATE the INSERTED
    /// set holds the updated row. The caller therefore gets the existing id on a match and the new
    /// id on an insert. A match only touches ModifiedBy and ModifiedDate.
    /// </summary>
    private const string _sqlToInsertOrUpdateFilter = @"
            MERGE INTO [IssueHubFilters] [Target]
                USING (VALUES(@tabId, @UdfOrColumnId, @IsUdf, @initiatingUser))
                    AS [SOURCE](IssueHubTabId, UdfOrColumnId, IsUdf, ModifiedBy)
                    ON [SOURCE].[IssueHubTabId] = [Target].[IssueHubTabId]
                       AND [SOURCE].[UdfOrColumnId] = [TARGET].[UdfOrColumnId]
                       AND [SOURCE].[IsUdf] = [TARGET].[IsUdf]
                WHEN MATCHED THEN
                    UPDATE 
                        SET [ModifiedBy] = @initiatingUser, [ModifiedDate] = GETDATE()
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        ([IssueHubTabId], [UdfOrColumnId], [IsUdf], [ModifiedBy], [ModifiedDate])
                        VALUES (@tabId, @UdfOrColumnId, @IsUdf, @initiatingUser, GETDATE())
                OUTPUT INSERTED.Id;
        ";

    /// <summary>
    /// This and the other value upserts match on IssueHubFilterId alone, so each filter keeps at
    /// most one row per value table through these statements.
    /// </summary>
    private const string _sqlToInsertOrUpdateFilterStringValue = @"
            MERGE INTO IssueHubFilterStringValues TARGET
                USING (VALUES(@filterId, @value))
                    AS SOURCE(IssueHubFilterId, Value)
                    ON SOURCE.IssueHubFilterId = TARGET.IssueHubFilterId
                WHEN MATCHED THEN
                    UPDATE
                        SET Value = @value
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        (IssueHubFilterId, Value)
                        VALUES(@filterId, @value);
        ";

    private const string _sqlToInsertOrUpdateFilterIntegerValue = @"
            MERGE INTO IssueHubFilterIntegerValues TARGET
                USING (VALUES(@filterId, @value))
                    AS SOURCE(IssueHubFilterId, Value)
                    ON SOURCE.IssueHubFilterId = TARGET.IssueHubFilterId
                WHEN MATCHED THEN
                    UPDATE
                        SET Value = @value
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        (IssueHubFilterId, Value)
                        VALUES(@filterId, @value);
        ";

    /// <summary>
    /// Start and end are bound separately, and either can be null for an open-ended range.
    /// </summary>
    private const string _sqlToInsertOrUpdateFilterDoubleValue = @"
            MERGE INTO IssueHubFilterDoubleValues TARGET
                USING (VALUES(@filterId, @valueStart, @valueEnd))
                    AS SOURCE(IssueHubFilterId, ValueStart, ValueEnd)
                    ON SOURCE.IssueHubFilterId = TARGET.IssueHubFilterId
                WHEN MATCHED THEN
                    UPDATE
                        SET ValueStart = @valueStart
                            , ValueEnd = @valueEnd
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        (IssueHubFilterId, ValueStart, ValueEnd)
                        VALUES(@filterId, @valueStart, @valueEnd);
        ";

    /// <summary>
    /// The range name is turned into its id first. If no IssueHubFilterDateRanges row has that
    /// name, the variable keeps its declared NULL and NULL is written as the range id.
    /// </summary>
    private const string _sqlToInsertOrUpdateFilterDateValue = @"
            DECLARE @IssueHubFilterDateRangeId UNIQUEIDENTIFIER;
            SELECT @IssueHubFilterDateRangeId = Id FROM IssueHubFilterDateRanges WHERE Range = @rangeName;
            MERGE INTO IssueHubFilterDateValues TARGET
                USING (VALUES(@filterId, @rangeName, @valueStart, @valueEnd))
                    AS SOURCE(IssueHubFilterId, RangeName, ValueStart, ValueEnd)
                    ON SOURCE.IssueHubFilterId = TARGET.IssueHubFilterId
                WHEN MATCHED THEN
                    UPDATE
                        SET IssueHubFilterDateRangeId = @IssueHubFilterDateRangeId
                            , StartDate = @valueStart
                            , EndDate = @valueEnd
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        (IssueHubFilterId, IssueHubFilterDateRangeId, StartDate, EndDate)
                        VALUES (@filterId, @IssueHubFilterDateRangeId, @valueStart, @valueEnd);
        ";

    private const string _sqlToInsertOrUpdateFilterIntegerRangeValue = @"
            MERGE INTO IssueHubFilterIntegerRangeValues TARGET
                USING (VALUES(@filterId, @valueStart, @valueEnd))
                    AS SOURCE(IssueHubFilterId, ValueStart, ValueEnd)
                    ON SOURCE.IssueHubFilterId = TARGET.IssueHubFilterId
                WHEN MATCHED THEN
                    UPDATE
                        SET ValueStart = @valueStart
                            , ValueEnd = @valueEnd
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        (IssueHubFilterId, ValueStart, ValueEnd)
                        VALUES(@filterId, @valueStart, @valueEnd);
        ";

    private const string _sqlToInsertOrUpdateFilterYesNoValue = @"
            MERGE INTO IssueHubFilterYesNoValues TARGET
                USING (VALUES(@filterId, @value))
                    AS SOURCE(IssueHubFilterId, Value)
                    ON SOURCE.IssueHubFilterId = TARGET.IssueHubFilterId
                WHEN MATCHED THEN
                    UPDATE
                        SET Value = @value
                WHEN NOT MATCHED BY TARGET THEN
                    INSERT
                        (IssueHubFilterId, Value)
                        VALUES(@filterId, @value);
        ";

    /// <summary>
    /// Dapper expands the list parameter into one parameter per id. Every row of this tab that was
    /// not upserted in the current save is removed.
    /// </summary>
    private const string _sqlToDeleteUnusedFilters = @"
            DELETE
                FROM IssueHubFilters
                WHERE Id NOT IN @usedFilterIds
                    AND IssueHubTabId = @tabId
        ";

    /// <summary>
    /// A false condition sends nothing for that value table.
    /// </summary>
    private async Task InsertOrUpdateFilterValueIfNeeded(string sql, object parameters, bool condition)
    {
        if(condition)
        {
            await _connection.ExecuteAsync(sql, parameters);
        }
    }

    /// <summary>
    /// An empty tab id fails fast instead of querying. Every view column is selected, and Dapper
    /// maps the matching names onto IssueHubFilter.
    /// </summary>
    public async Task<IEnumerable<IssueHubFilter>> GetBaseFiltersForTab(Guid tabId)
    {
        if (tabId == Guid.Empty)
        {
            throw new ArgumentException("'tabId' cannot be empty.", nameof(tabId));
        }

        return await _connection.QueryAsync<IssueHubFilter>(@"
                SELECT *
                    FROM [dbo].[vwIssueHubFilters]
                    WHERE [IssueHubTabId] = @tabId
                ", new { tabId });
    }

    /// <summary>
    /// The arguments are checked before any write, in this order: tab id, filters, user. Invalid
    /// input therefore changes nothing in the database.
    /// </summary>
    public async Task SaveBaseFiltersForTab(Guid tabId, IEnumerable<IssueHubFilter> filters, string initiatingUser)
    {
        if (tabId == Guid.Empty)
        {
            throw new ArgumentException("'tabId' cannot be empty.", nameof(tabId));
        }

        if (filters == null)
        {
            throw new ArgumentNullException(nameof(filters));
        }

        if (string.IsNullOrWhiteSpace(initiatingUser))
        {
            throw new ArgumentException("'initiatingUser' cannot be blank or null.", nameof(initiatingUser));
        }

        // Collects the parent id of every filter saved, for the cleanup delete after the loop. Two
        // input filters with the same tab, column and IsUdf merge into one row and add the same id
        // twice, which is harmless for NOT IN.
        var usedFilterIds = new List<Guid>();

        foreach (var filter in filters)
        {
            // ExecuteScalarAsync reads the single id produced by the OUTPUT clause.
            var filterId = await _connection.ExecuteScalarAsync<Guid>(_sqlToInsertOrUpdateFilter,
                new { tabId, filter.UdfOrColumnId, filter.IsUdf, initiatingUser });

            usedFilterIds.Add(filterId);

            // Null, empty or whitespace strings are not stored.
            await InsertOrUpdateFilterValueIfNeeded(
                _sqlToInsertOrUpdateFilterStringValue, 
                new { filterId, value = filter.StringValue },
                !string.IsNullOrWhiteSpace(filter.StringValue));
            await InsertOrUpdateFilterValueIfNeeded(
                _sqlToInsertOrUpdateFilterIntegerValue,
                new { filterId, value = filter.IntegerValue },
                filter.IntegerValue != null);
            // The pair is written when either bound is present. For example, start 1.5 with end
            // null still upserts, with ValueEnd NULL.
            await InsertOrUpdateFilterValueIfNeeded(
                _sqlToInsertOrUpdateFilterDoubleValue,
                new { filterId, valueStart = filter.DoubleStartValue, valueEnd = filter.DoubleEndValue },
                filter.DoubleStartValue != null || filter.DoubleEndValue != null);
            // The date row needs a non-empty range name. "Custom" also needs at least one date.
            // For example: "Custom" with both dates null is skipped; "Custom" with only a start
            // date is saved; any other name is saved even with no dates; a null name is skipped.
            await InsertOrUpdateFilterValueIfNeeded(
                _sqlToInsertOrUpdateFilterDateValue,
                new { filterId, rangeName = filter.DateRangeValue, valueStart = filter.StartDateValue, valueEnd = filter.EndDateValue },
                !string.IsNullOrEmpty(filter.DateRangeValue) && (filter.DateRangeValue != "Custom" 
                || filter.StartDateValue != null || filter.EndDateValue != null));
            await InsertOrUpdateFilterValueIfNeeded(
                _sqlToInsertOrUpdateFilterIntegerRangeValue,
                new { filterId, valueStart = filter.IntegerStartValue, valueEnd = filter.IntegerEndValue },
                filter.IntegerStartValue != null || filter.IntegerEndValue != null);
            await InsertOrUpdateFilterValueIfNeeded(
                _sqlToInsertOrUpdateFilterYesNoValue,
                new { filterId, value = filter.YesNoValue },
                filter.YesNoValue != null);
        }

        // Runs only after the loop, once every parent id of this save is known.
        await _connection.ExecuteAsync(_sqlToDeleteUnusedFilters, new { usedFilterIds, tabId });
    }

    /// <summary>
    /// The parent rows are deleted first; the six value-table sweeps below depend on that order.
    /// Each sweep deletes every value row whose IssueHubFilterId is not in IssueHubFilters. This
    /// also clears rows left without a parent on any tab, not just those of this field.
    /// </summary>
    public async Task DeleteUserDefinedFieldFilters(int userDefinedFieldIid, string initiatingUserId)
    {
        var sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilters", null))
                .WhereTrue("IsUdf")
                .Where("UdfOrColumnId", userDefinedFieldIid)
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);

        // SqlKata renders the nested query as a NOT IN subquery over all current IssueHubFilters
        // ids.
        sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilterStringValues", null))
                .WhereNotIn("IssueHubFilterId", new Query("IssueHubFilters").Select("Id"))
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);

        sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilterIntegerValues", null))
                .WhereNotIn("IssueHubFilterId", new Query("IssueHubFilters").Select("Id"))
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);

        sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilterIntegerRangeValues", null))
                .WhereNotIn("IssueHubFilterId", new Query("IssueHubFilters").Select("Id"))
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);

        sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilterDoubleValues", null))
                .WhereNotIn("IssueHubFilterId", new Query("IssueHubFilters").Select("Id"))
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);

        sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilterDateValues", null))
                .WhereNotIn("IssueHubFilterId", new Query("IssueHubFilters").Select("Id"))
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);

        // The last of the six sweeps, for yes/no values. A new value table needs its own sweep
        // here to be cleared when a field is deleted.
        sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubFilterYesNoValues", null))
                .WhereNotIn("IssueHubFilterId", new Query("IssueHubFilters").Select("Id"))
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);
    }
}
