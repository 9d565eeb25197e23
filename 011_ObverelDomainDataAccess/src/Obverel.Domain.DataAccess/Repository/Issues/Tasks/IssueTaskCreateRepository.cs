/*
 * Inserts a batch of task rows for one issue into the IssuesTasks table with a single SqlKata
 * insert, which is compiled by the inherited Compile and run through Dapper. Before the rows are
 * built, it reads the issue's current highest DisplayOrder once. Tasks without a positive
 * DisplayOrder are then placed after the existing ones, in the order they are given.
 */
using System.Data;
using Dapper;
using Obverel.Domain.Models.Issue.Create;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Issues.Tasks;

/// <summary>
///     Repository for Issues Tasks
/// </summary>
/// <seealso cref="IIssueTaskCreateRepository" />
/// <seealso cref="DapperRepository" />
/// <see cref="IIssueTaskCreateRepository" />
/// <see cref="DapperRepository" />
public class IssueTaskCreateRepository(IDbConnection _connection, ILogger<DapperRepository> _logger) : DapperRepository(_connection, _logger),
    Interfaces.IIssueTaskCreateRepository
{
    /// <summary>
    /// Each task becomes one value row, and all the rows go into one insert statement; the issue
    /// number comes from issueIid, not from the tasks.
    /// </summary>
    public async Task InsertIssueTasks(int issueIid, IEnumerable<CreateIssueTask> tasks)
    {
        // The names here match the value arrays built below by position, so adding, removing or
        // reordering a column means changing both lists the same way.
        string[] columns =
        [
            "IssueNbr",
            "TaskId",
            "AssignedBy",
            "AssignedToIid",
            "AssignedDate",
            "CompletedDate",
            "CompletedBy",
            "TextTask",
            "Note",
            "DueDate",
            "DisplayOrder",
            "DependencyOrder",
            "TimeNoteId",
            "TaskType",
            "Response",
            "CancelOnYes",
            "CancelOnNo",
            "CancelOnNA",
            "TaskGroupOnYes",
            "TaskGroupOnNo",
            "TaskGroupOnNA",
            "CloseOnYes",
            "CloseOnNo",
            "CloseOnNA",
            "SubStatusOnYes",
            "SubStatusOnNo",
            "SubStatusOnNA"
        ];

        // Read once before any row is built, so every generated DisplayOrder is counted from the
        // same starting value.
        var largestDisplayOrder = await GetLargestDisplayOrderForIssue(issueIid);

        // index counts every task, including those with an explicit order; with a max of 4 and
        // DisplayOrder values 0, 10, 0, the rows get 5, 10 and 7.
        var tasksAsObjectArr = tasks.Select((task, index) =>
            new object?[]
            {
                issueIid,
                task.TaskId,
                task.AssignedBy,
                task.AssignedToIid,
                task.AssignedDate,
                task.CompletedDate,
                task.CompletedBy,
                task.TextTask,
                task.Note,
                task.DueDate,
                task.DisplayOrder > 0 ? task.DisplayOrder : largestDisplayOrder + index + 1,
                task.DependencyOrder,
                task.TimeNoteId,
                task.TaskType,
                task.Response,
                task.CancelOnYes,
                task.CancelOnNo,
                task.CancelOnNA,
                task.TaskGroupOnYes,
                task.TaskGroupOnNo,
                task.TaskGroupOnNA,
                task.CloseOnYes,
                task.CloseOnNo,
                task.CloseOnNA,
                task.SubStatusOnYes,
                task.SubStatusOnNo,
                task.SubStatusOnNA
            }).ToArray();

        // Given many rows, AsInsert produces one multi-row insert, so all the tasks are written by
        // a single command.
        var query = new Query("IssuesTasks")
            .AsInsert(columns, tasksAsObjectArr);

        var queryResult = Compile(query);

        await _connection.ExecuteAsync(queryResult.Sql, queryResult.NamedBindings);
    }

    /// <summary>
    ///     Gets the largest display order the Issue's Tasks currently has.
    /// </summary>
    /// <param name="issueIid">The issue iid.</param>
    /// <returns>The largest display order for the specified issue number.</returns>
    private async Task<int> GetLargestDisplayOrderForIssue(int issueIid)
    {
        var sqlKataQuery = new Query("IssuesTasks")
            .Where("IssueNbr", issueIid)
            .SelectRaw("MAX(DisplayOrder)");

        var queryResult = Compile(sqlKataQuery);

        // MAX over an issue with no tasks returns NULL, which is why the result is read as int?
        // here.
        var largestDisplayOrder = await _connection.ExecuteScalarAsync<int?>(queryResult.Sql, queryResult.NamedBindings);

        // With no existing tasks this falls back to 0, so the first generated DisplayOrder is 1.
        return largestDisplayOrder ?? 0;
    }
}
