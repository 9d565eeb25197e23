/*
 * Reads, replaces and deletes the issue hub column choices of a tab. Reads come from the
 * VwIssueHubColumns view, filtered by tab. Updates go through the spUpdateIssueHubColumnSelections
 * stored procedure. GenerateParametersForUpdateSelectedColumns packs every requested column into
 * one table-valued parameter and adds the tab id and user id as scalars. Deletion builds a SqlKata
 * query and has the base class compile it before Dapper runs it.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Microsoft.Extensions.Logging;
using SqlKata;


namespace Obverel.Domain.DataAccess.Repository.IssueHub;

public class IssueHubColumnSelectionRepository(
    IDbConnection connection,
    ILogger<IssueHubColumnSelectionRepository> logger) : DapperRepository(connection, logger),
        IIssueHubColumnSelectionsRepository
{
    /// <summary>
    /// Dapper maps the nine selected columns onto IssueHubColumnSelection by name, so renaming a
    /// column here or in the view breaks that mapping.
    /// </summary>
    private const string _sqlToSelectColumnsForTab = @"
            SELECT [Id], [UdfOrColumnId], [UdfKeyId], [DisplayName], [IsUDF], [IsPrivateUDF], [Order], [IsSelected], [IsRequired] FROM [VwIssueHubColumns]
            WHERE IssueHubTabId = @TabId";

    /// <summary>
    /// The tab id is not checked, so Guid.Empty or an unknown tab simply gives an empty sequence.
    /// </summary>
    public Task<IEnumerable<IssueHubColumnSelection>> GetIssueHubColumnSelections(Guid tabId)
    {
        return _connection.QueryAsync<IssueHubColumnSelection>(_sqlToSelectColumnsForTab,
            new { TabId = tabId });
    }

    /// <summary>
    /// The whole set of columns goes to the procedure in one call, not one call per column.
    /// </summary>
    public async Task UpdateSelectedColumns(
        IEnumerable<SelectedIssueHubIssueColumnUpdate> columnsToUpdate,
        Guid tabId,
        string userId)
    {
        await _connection.ExecuteAsync(
            "spUpdateIssueHubColumnSelections",
            GenerateParametersForUpdateSelectedColumns(columnsToUpdate, tabId, userId),
            commandType: CommandType.StoredProcedure);
    }

    /// <summary>
    /// Both conditions must hold. A standard column whose id equals the user-defined field id is
    /// kept, because its IsUDF is false.
    /// </summary>
    public async Task DeleteUserDefinedFieldColumnSelections(int userDefinedFieldIid, string initiatingUserId)
    {
        var sqlResult = CompileDeleteForAdminAuditing(
            (new Query("IssueHubColumnSelections", null))
                .WhereTrue("IsUDF")
                .Where("UdfOrColumnId", userDefinedFieldIid)
                .AsDelete(),
            "Id",
            initiatingUserId);
        // The compiled SQL and its named bindings come from the base class's
        // CompileDeleteForAdminAuditing.
        await _connection.ExecuteAsync(sqlResult.Sql, (Dictionary<string, object>)sqlResult.NamedBindings);
    }

    private static DynamicParameters GenerateParametersForUpdateSelectedColumns(
        IEnumerable<SelectedIssueHubIssueColumnUpdate> columnsToUpdate,
        Guid tabId,
        string userId)
    {
        var parameters = new DynamicParameters();

        AddIssueHubColumnSelectionsToParameters(parameters, columnsToUpdate);

        parameters.Add("tabId", tabId);
        parameters.Add("initiatingUserId", userId);

        return parameters;
    }

    private static void AddIssueHubColumnSelectionsToParameters(
        DynamicParameters parameters,
        IEnumerable<SelectedIssueHubIssueColumnUpdate> columnsToUpdate)
    {
        //'selectedColumnsTable' is a TVP in the database that must match these columns
        var selectedColumnsTable = new DataTable();
        // DataTable rows are positional, so the column order and types here must stay in step with
        // the TVP and with the Rows.Add call below.
        selectedColumnsTable.Columns.Add("UdfOrColumnId", typeof(int));
        selectedColumnsTable.Columns.Add("IsUDF", typeof(bool));
        selectedColumnsTable.Columns.Add("Order", typeof(int));
        foreach(var columnSelection in columnsToUpdate)
        {
            // The values must be given in the order the three columns were added. An empty input
            // still sends a TVP, with zero rows.
            selectedColumnsTable.Rows.Add(columnSelection.UdfOrColumnId, columnSelection.IsUdf, columnSelection.Order);
        }
        parameters.Add("selectedColumnsTable", selectedColumnsTable.AsTableValuedParameter());
    }
}
