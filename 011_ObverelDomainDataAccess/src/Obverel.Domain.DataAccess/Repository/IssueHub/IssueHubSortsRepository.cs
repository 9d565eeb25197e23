/*
 * Keeps, reads and deletes the sort setting of an issue hub tab in IssueHubSorts. SaveTabSort uses
 * a MERGE keyed on the tab id, so it updates the tab's row or inserts one. GetSortForTab joins
 * through the user-defined field tables to add a UdfKeyId. DeleteUserDefinedFieldSorts hands a
 * SqlKata delete to the base class for compiling.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using SqlKata;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.DataAccess.Repository.IssueHub;


public class IssueHubSortsRepository(
    IDbConnection connection,
    ILogger<IssueHubSortsRepository> logger) : DapperRepository(connection, logger), IIssueHubSortsRepository
{
    public async Task SaveTabSort(Guid tabId, string columnName, int columnId, bool isUdf, SortDirection sortDirection, string initiatingUserId)
    {
        // The INSERT has no column list, so it depends on the table's column order: new id, tab,
        // column name, column id, IsUDF, direction, user, date. The sort direction is stored as
        // its enum name through ToString.
        await _connection.ExecuteAsync(@"
                    MERGE INTO [IssueHubSorts] AS [Target]
                    USING (VALUES (@tabId, @columnName, @columnId, @isUdf, @sortDirection, @initiatingUserId, GETDATE()))
                        AS [Source] (TabId, ColumnName, ColumnId, IsUdf, SortDirection, InitiatingUserId, ModifiedDate)
                            ON [Source].[TabId] = [Target].[IssueHubTabId]
                    WHEN MATCHED THEN 
                        UPDATE SET
                            [ColumnName] = [Source].[ColumnName]
                            , [UdfOrColumnId] = [Source].[ColumnId]
                            , [IsUDF] = [Source].[IsUdf]
                            , [SortDirection] = [Source].[SortDirection]
                            , [ModifiedBy] = [Source].[InitiatingUserId]
                            , [ModifiedDate] = [Source].[ModifiedDate]
                    WHEN NOT MATCHED BY TARGET THEN
                        INSERT VALUES
                            (NEWID(), [Source].[TabId], [Source].[ColumnName], [Source].[ColumnId], [Source].[IsUdf], [Source].[SortDirection], [Source].[InitiatingUserId], [Source].[ModifiedDate]);", 
            new { tabId, columnName, columnId, isUdf, sortDirection = sortDirection.ToString(), initiatingUserId });
    }

    /// <summary>
    /// Deleting when no row exists affects nothing and raises no error.
    /// </summary>
    public async Task DeleteTabSortIfExists(Guid tabId)
    {
        await _connection.ExecuteAsync("DELETE FROM [IssueHubSorts] WHERE [IssueHubTabId] = @tabId", new { tabId });
    }

    /// <summary>
    /// Returns null when the tab has no sort, and throws if more than one row matches. UdfKeyId is
    /// 0 when the sort is not on a UDF column or when no matching field or type row is found.
    /// </summary>
    public async Task<IssueHubSort> GetSortForTab(Guid tabId)
    {
        return await _connection.QuerySingleOrDefaultAsync<IssueHubSort>(@"
                    SELECT
                        [ihs].*
                        , COALESCE([ut].[UDFKeyID], 0) [UdfKeyId]
                    FROM [IssueHubSorts] [ihs]
                    LEFT OUTER JOIN [UDFields] [ud] ON [ihs].[IsUDF] = 1 AND [ud].[UDFieldsID] = [ihs].[UdfOrColumnId]
                    LEFT OUTER JOIN [UDTypes] [ut] ON [ut].[UDFKeyID] = [ud].[UDFKeyID]
                    WHERE [ihs].[IssueHubTabId] = @tabId", new { tabId });
    }

    /// <summary>
    /// Only UDF sorts on that field id are removed. A standard column with the same numeric id is
    /// kept.
    /// </summary>
    public async Task DeleteUserDefinedFieldSorts(int userDefinedFieldIid, string initiatingUserId)
    {
        var sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubSorts", null))
                .WhereTrue("IsUDF")
                .Where("UdfOrColumnId", userDefinedFieldIid)
                .AsDelete(),
            "Id",
            initiatingUserId);
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);
    }
}
