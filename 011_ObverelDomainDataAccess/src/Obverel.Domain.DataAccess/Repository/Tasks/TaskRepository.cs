/*
 * Reads, creates and activates or deactivates rows of the Tasks table. Each query is built with
 * SqlKata, compiled by the base class and run with Dapper on the shared connection. Search takes a
 * base projection that renames columns to ViewTask's property names, narrows it with the filter
 * and pages it, then maps each row through TaskDecodeTransform. Create and the Name filter both
 * run names through the same legacy encoding, so stored and searched text compare alike, and the
 * transform decodes names on the way out.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.Tasks;

/// <summary>The predefined tasks (table Tasks) that task groups and issue tasks pick from.</summary>
public class TaskRepository : DapperRepository, ITaskRepository
{
    /// <summary>
    /// Connection and logger go to DapperRepository; every query here runs on that connection as
    /// _connection.
    /// </summary>
    public TaskRepository(IDbConnection connection, ILogger<TaskRepository> logger)
        : base(connection, logger)
    {
    }

    /// <summary>
    /// Returns one page of tasks that match the filter, with names decoded.
    /// </summary>
    public async Task<Paged<ViewTask>> Search(TaskFilter filter)
    {
        // Only these two sort options are mapped, and both name the Id alias of the base query, so
        // sorting by Id or Iid gives the same order.
        var sortMappings = new Dictionary<TaskSortOptions, string>
        {
            { TaskSortOptions.Id, "Id" },
            { TaskSortOptions.Iid, "Id" }
        };

        // Filters are added to the base query before AddPaging adds ordering and paging with the
        // mapping above.
        var query = Compile(AddFilters(GetBaseQuery(), filter)
            .AddPaging(filter, sortMappings));

        // PagedTasks adds the TotalItems column that paging needs; TaskDecodeTransform turns each
        // row into a decoded ViewTask.
        return await _connection.QueryPagedResourceAsync<PagedTasks, ViewTask>(query, TaskDecodeTransform);
    }

    /// <summary>
    /// Inserts a task and returns its new TaskID. The true passed to AsInsert makes SqlKata return
    /// the inserted id, which ExecuteScalarAsync reads as an int. A null DisplayOrder is stored as
    /// zero. CreatedDate is the local time of this process, not UTC.
    /// </summary>
    public async Task<int> Create(TaskBase taskBase, string initiatingUserId)
    {
        var query = new Query("Tasks")
            .AsInsert(new
            {
                Task = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(taskBase.Name),
                TaskType = taskBase.Type,
                DisplayOrder = taskBase.DisplayOrder.GetValueOrDefault(),
                CreatedBy = initiatingUserId,
                CreatedDate = DateTime.Now
            }, true);

        var compiledResult = Compile(query);
        return await _connection.ExecuteScalarAsync<int>(compiledResult.Sql, compiledResult.NamedBindings);
    }

    /// <summary>
    /// Writes the inverse of isActive into Inactive, then reads the flag back in a second query. If
    /// no row has the id, the update changes nothing and the read finds no row, so Dapper returns
    /// false.
    /// </summary>
    public async Task<bool> SetActiveStatus(int id, bool isActive, string initiatingUserId)
    {
        var updateQuery = new Query("Tasks")
            .AsUpdate(new { Inactive = !isActive, ModifiedBy = initiatingUserId, ModifiedDate = DateTime.Now })
            .Where("TaskID", id);

        var compiledUpdateResult = Compile(updateQuery);
        await _connection.ExecuteAsync(compiledUpdateResult.Sql, compiledUpdateResult.NamedBindings);

        // 1 ^ Inactive is a bitwise XOR on the bit column: an Inactive of 1 gives 0 and 0 gives 1,
        // so the value read is the active state.
        var outputQuery = new Query("Tasks")
            .SelectRaw("1 ^ Inactive")
            .Where("TaskID", id);

        var compiledOutputResult = Compile(outputQuery);
        return await _connection.ExecuteScalarAsync<bool>(compiledOutputResult.Sql, compiledOutputResult.NamedBindings);
    }

    /// <summary>
    /// A row whose Id is 0 maps to null instead of a ViewTask.
    /// </summary>
    private static ViewTask TaskDecodeTransform(PagedTasks encodedTask)
    {
        if (encodedTask.Id == 0)
            return null;

        // Copies each column as is except Name, which is decoded to undo the encoding that Create
        // applies.
        return new ViewTask
        {
            Id = encodedTask.Id,
            Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(encodedTask.Name),
            Type = encodedTask.Type,
            DisplayOrder = encodedTask.DisplayOrder,
            IsActive = encodedTask.IsActive,
            CreatedBy = encodedTask.CreatedBy,
            CreatedByUserIid = encodedTask.CreatedByUserIid,
            CreatedDate = encodedTask.CreatedDate,
            ModifiedBy = encodedTask.ModifiedBy,
            ModifiedByUserIid = encodedTask.ModifiedByUserIid,
            ModifiedDate = encodedTask.ModifiedDate
        };
    }

    /// <summary>
    /// Column aliases match ViewTask's property names so Dapper maps by name. Inactive^1 flips the
    /// stored flag into IsActive. The two extension calls add the user numbers of the creating and
    /// modifying users.
    /// </summary>
    private static Query GetBaseQuery()
    {
        return new Query("Tasks AS t")
            .Select("t.{TaskID AS Id, Task AS Name, TaskType AS Type, DisplayOrder, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate}")
            .SelectRaw("t.Inactive^1 AS IsActive")
            .WithCreatedByUserNumber("t.CreatedBy", "CreatedByUserIid")
            .WithModifiedByUserNumber("t.ModifiedBy", "ModifiedByUserIid");
    }

    /// <summary>
    /// Id and Iid both test TaskID. Name is encoded before comparing so it matches stored text.
    /// IsActive is passed to an inverse filter against the Inactive column.
    /// </summary>
    private static Query AddFilters(Query query, TaskFilter filter)
    {
        return query
            .DefaultIntFilter(filter.Id, "t.TaskID")
            .DefaultIntFilter(filter.Iid, "t.TaskID")
            .DefaultStringFilter(filter.Name, "t.Task", LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
            .DefaultStringFilter(filter.Type, "t.TaskType")
            .DefaultFloatFilter(filter.DisplayOrder, "t.DisplayOrder")
            .DefaultInverseBooleanFilter(filter.IsActive, "t.Inactive")
            .DefaultStringFilter(filter.CreatedBy, "t.CreatedBy")
            .DefaultDateFilter(filter.CreatedDate, "t.CreatedDate")
            .DefaultStringFilter(filter.ModifiedBy, "t.ModifiedBy")
            .DefaultDateFilter(filter.ModifiedDate, "t.ModifiedDate")
            .WithCreatedByFilter(filter.CreatedByUserIid)
            .WithModifiedByFilter(filter.ModifiedByUserIid);
    }

    /// <summary>
    /// Row shape for paged reads: a ViewTask plus the total row count that IPagedSql requires.
    /// </summary>
    private class PagedTasks : ViewTask, IPagedSql
    {
        public int TotalItems { get; set; }
    }
}
