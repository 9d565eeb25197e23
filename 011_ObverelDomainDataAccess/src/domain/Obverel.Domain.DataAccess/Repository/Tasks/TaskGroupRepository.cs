/*
 * Stores task groups and reads them back. Every text column is encoded with a legacy encoder when
 * written and decoded when read, and filter values are encoded the same way so they match the
 * stored form. Search builds a base query over TaskGroups and adds a filter tree through
 * AddAdvancedFilter, which uses AddSimpleFilters for each node. It then pages the query and maps
 * each row through ViewTaskGroupTransformer. Create, Update, Delete and the existence checks each
 * compile or send a single statement. GetTaskGroupItems gathers the items of several groups for
 * issue creation, keeping the order in which the group ids were passed.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Tasks.TaskGroups;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Tasks
{
    public class TaskGroupRepository : DapperRepository, ITaskGroupRepository
    {
        public TaskGroupRepository(IDbConnection connection, ILogger<DapperRepository> logger)
            : base(connection, logger) { }

        /// <summary>
        /// Builds the query in this order: base query, then the advanced filter, then paging.
        /// Paging is added last, so page boundaries apply to the filtered result.
        /// </summary>
        public async Task<Paged<ViewTaskGroup>> Search(AdvancedTaskGroupFilter filter)
        {
            var query = GetBaseQuery();

            query = query
                .AddAdvancedFilter(filter.Filter, AddSimpleFilters)
                .AddPaging(filter);

            var compiledQuery = Compile(query);

            return await _connection.QueryPagedResourceAsync<PagedViewTaskGroup, ViewTaskGroup>(compiledQuery, ViewTaskGroupTransformer);
        }

        /// <summary>
        /// The second argument to AsInsert asks SqlKata to append a select of the new identity
        /// value. ExecuteScalarAsync reads that value, so the method returns the new TaskGroupID.
        /// The stored column is an inactive flag, so IsActive is negated: IsActive true is stored
        /// as TaskGroupInactive false.
        /// </summary>
        public async Task<int> Create(CreateTaskGroup taskGroup, string initiatingUser)
        {
            var query = new Query("TaskGroups")
                .AsInsert(new
                {
                    TaskGroupDesc = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(taskGroup.Name),
                    TaskGroupDisplayOrder = taskGroup.DisplayOrder,
                    TaskGroupDependencyOrder = taskGroup.DependencyOrder,
                    TaskGroupInactive = !taskGroup.IsActive,
                    CreatedBy = initiatingUser
                }, true);

            var compiledQuery = Compile(query);

            return await _connection.ExecuteScalarAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings);
        }

        /// <summary>
        /// Matches on TaskGroupID and rewrites the same columns Create writes. It also sets
        /// ModifiedBy, and ModifiedDate as the server's local time. An id with no row updates
        /// nothing and raises no error.
        /// </summary>
        public async Task Update(UpdateTaskGroup taskGroup, string initiatingUser)
        {
            var query = new Query("TaskGroups")
                .Where("TaskGroupID", taskGroup.Id)
                .AsUpdate(new
                {
                    TaskGroupDesc = LegacyEncoding.StringAsDoubledApostropheHtml.Encode(taskGroup.Name),
                    TaskGroupDisplayOrder = taskGroup.DisplayOrder,
                    TaskGroupDependencyOrder = taskGroup.DependencyOrder,
                    TaskGroupInactive = !taskGroup.IsActive,
                    ModifiedBy = initiatingUser,
                    ModifiedDate = DateTime.Now
                });

            var compiledQuery = Compile(query);

            await _connection.ExecuteAsync(compiledQuery.Sql, compiledQuery.NamedBindings);
        }

        /// <summary>
        /// The OUTPUT clause copies the key of each deleted row, tagged with the table name, into a
        /// table variable. That variable and the initiating user are then passed to the audit
        /// stored procedure in the same batch. An id with no row deletes nothing, so the procedure
        /// receives an empty set.
        /// </summary>
        public async Task Delete(int id, string initiatingUser)
        {
            await _connection.ExecuteAsync(@"
                DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;

                DELETE FROM [TaskGroups]
                OUTPUT 'TaskGroups' AS ChangedTable, [DELETED].[TaskGroupID] AS RowKey INTO @rowKeysDeleted
                WHERE TaskGroupID = @id;

                EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUser, @rowKeysDeleted;", new { id, initiatingUser });
        }

        /// <summary>
        /// Counts the rows with this id; any count above zero means the group exists.
        /// </summary>
        public async Task<bool> DoesExist(int id)
        {
            var query = new Query("TaskGroups")
                .Where("TaskGroupID", id)
                .AsCount();

            var compiledQuery = Compile(query);

            return await _connection.ExecuteScalarAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings) > 0;
        }

        /// <summary>
        /// Works like DoesExist, but also requires TaskGroupInactive to be false.
        /// </summary>
        public async Task<bool> DoesExistInActiveState(int id)
        {
            var query = new Query("TaskGroups")
                .Where("TaskGroupID", id)
                .Where("TaskGroupInactive", false)
                .AsCount();

            var compiledQuery = Compile(query);

            return await _connection.ExecuteScalarAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings) > 0;
        }

        /// <summary>
        /// Reads every TaskGroupID in the table, then checks each requested id against that list in
        /// memory. An empty input returns true, because All over no items is true.
        /// </summary>
        public async Task<bool> DoAllExist(IEnumerable<int> ids)
        {
            var query = new Query("TaskGroups")
                .Select("TaskGroupID");

            var compiledQuery = Compile(query);

            var allIds = await _connection.QueryAsync<int>(compiledQuery.Sql, compiledQuery.NamedBindings);

            return ids.All(id => allIds.Contains(id));
        }

        /// <summary>
        /// Returns the items of the given groups, ordered first by the position of their group in
        /// the input and then by the item's display order.
        /// </summary>
        public async Task<IEnumerable<CreateIssueTask>> GetTaskGroupItems(IEnumerable<int> ids)
        {
            var idList = ids.ToList();

            // An empty list returns early. This also keeps the CASE below from having no WHEN
            // branch.
            if (idList.Count == 0)
                return Enumerable.Empty<CreateIssueTask>();

            // Builds a CASE that maps each group id to its index. For input [7, 3] it becomes
            // "CASE WHEN tgi.TaskGroupID = 7 THEN 0 WHEN tgi.TaskGroupID = 3 THEN 1", so group 7's
            // items sort before group 3's. If an id appears twice, its first WHEN matches, so the
            // repeat changes nothing.
            var sql = "CASE";

            for (var idx = 0; idx < idList.Count; idx++)
            {
                sql += $" WHEN tgi.TaskGroupID = {idList[idx]} THEN {idx}";
            }

            // COALESCE takes the linked task's text when the item points to a task, and otherwise
            // the item's own description. The CASE is closed with END inside OrderByRaw.
            // TaskGroupItemInactive is read into IsActive here and flipped later in
            // TransformCreateIssueTasks.
            var query = new Query("TaskGroupItems AS tgi")
                .Select(
                    "tgi.TaskID AS TaskId",
                    "tgi.TaskGroupItemNote AS Note",
                    "tgi.TaskGroupItemDueDate AS DueDate",
                    "tgi.TaskGroupItemDisplayOrder AS DisplayOrder",
                    "tgi.TaskGroupItemDependencyOrder AS DependencyOrder",
                    "tgi.TaskGroupItemAssignedBy AS AssignedBy",
                    "tgi.TaskGroupItemAssignedTo AS AssignedTo",
                    "u.UserNbr AS AssignedToIid",
                    "tgi.TaskGroupItemAssignedDate AS AssignedDate",
                    "tgi.TaskGroupItemCompletedDate AS CompletedDate",
                    "tgi.TaskGroupItemInactive AS IsActive",
                    "tgi.TaskGroupItemType AS TaskType",
                    "tgi.CancelOnYes AS CancelOnYes",
                    "tgi.CancelOnNo AS CancelOnNo",
                    "tgi.CancelOnNA AS CancelOnNA",
                    "tgi.TaskGroupOnYes AS TaskGroupOnYes",
                    "tgi.TaskGroupOnNo AS TaskGroupOnNo",
                    "tgi.TaskGroupOnNA AS TaskGroupOnNA",
                    "tgi.CloseOnYes AS CloseOnYes",
                    "tgi.CloseOnNo AS CloseOnNo",
                    "tgi.CloseOnNA AS CloseOnNA",
                    "tgi.SubStatusOnYes AS SubStatusOnYes",
                    "tgi.SubStatusOnNo AS SubStatusOnNo",
                    "tgi.SubStatusOnNA AS SubStatusOnNA",
                    "tgi.ModifiedBy AS ModifiedBy",
                    "tgi.ModifiedDate AS ModifiedDate")
                .SelectRaw("COALESCE(t.Task, tgi.TaskGroupItemDesc) AS TextTask")
                .LeftJoin("Tasks AS t", "t.TaskID", "tgi.TaskID")
                .LeftJoin("Users AS u", "u.UserId", "tgi.TaskGroupItemAssignedTo")
                .WhereIn("TaskGroupID", idList)
                .OrderByRaw($"{sql} END, tgi.TaskGroupItemDisplayOrder");

            var compiledQuery = Compile(query);

            return TransformCreateIssueTasks(await _connection.QueryAsync<CreateIssueTask>(compiledQuery.Sql, compiledQuery.NamedBindings));
        }

        /// <summary>
        /// Decodes the stored text fields and copies everything else as it is. IsActive is negated
        /// because the query filled it from the inactive column: a stored 1 becomes false.
        /// </summary>
        private static IEnumerable<CreateIssueTask> TransformCreateIssueTasks(IEnumerable<CreateIssueTask> items) =>
            items.Select(item => new CreateIssueTask
            {
                TaskId = item.TaskId,
                TextTask = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(item.TextTask),
                Note = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(item.Note),
                DueDate = item.DueDate,
                DisplayOrder = item.DisplayOrder,
                DependencyOrder = item.DependencyOrder,
                AssignedBy = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(item.AssignedBy),
                AssignedTo = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(item.AssignedTo),
                AssignedToIid = item.AssignedToIid,
                AssignedDate = item.AssignedDate,
                CompletedDate = item.CompletedDate,
                IsActive = !item.IsActive,
                TaskType = item.TaskType,
                CancelOnYes = item.CancelOnYes,
                CancelOnNo = item.CancelOnNo,
                CancelOnNA = item.CancelOnNA,
                TaskGroupOnYes = item.TaskGroupOnYes,
                TaskGroupOnNo = item.TaskGroupOnNo,
                TaskGroupOnNA = item.TaskGroupOnNA,
                CloseOnYes = item.CloseOnYes,
                CloseOnNo = item.CloseOnNo,
                CloseOnNA = item.CloseOnNA,
                SubStatusOnYes = item.SubStatusOnYes,
                SubStatusOnNo = item.SubStatusOnNo,
                SubStatusOnNA = item.SubStatusOnNA,
                ModifiedBy = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(item.ModifiedBy),
                ModifiedDate = item.ModifiedDate
            });

        /// <summary>
        /// Decodes the group name. A row with Id 0 gives null instead of a model.
        /// </summary>
        private static ViewTaskGroup ViewTaskGroupTransformer(ViewTaskGroup taskGroup) =>
            taskGroup.Id != 0 ?
                new ViewTaskGroup
                {
                    Id = taskGroup.Id,
                    Name = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(taskGroup.Name),
                    DisplayOrder = taskGroup.DisplayOrder,
                    DependencyOrder = taskGroup.DependencyOrder,
                    IsActive = taskGroup.IsActive,
                    CreatedBy = taskGroup.CreatedBy,
                    CreatedDate = taskGroup.CreatedDate,
                    ModifiedBy = taskGroup.ModifiedBy,
                    ModifiedDate = taskGroup.ModifiedDate
                } :
                null;

        /// <summary>
        /// IsActive is computed as 1 XOR TaskGroupInactive, which flips the bit: inactive 1 gives
        /// 0, inactive 0 gives 1.
        /// </summary>
        private static Query GetBaseQuery() =>
            new Query("TaskGroups")
                .Select("TaskGroupID AS Id", "TaskGroupDesc AS Name", "TaskGroupDisplayOrder AS DisplayOrder", "TaskGroupDependencyOrder AS DependencyOrder")
                .Select("CreatedBy", "CreatedDate", "ModifiedBy", "ModifiedDate")
                .SelectRaw("1 ^ TaskGroupInactive AS IsActive");

        /// <summary>
        /// Applies each field of one filter node to its column. String values are encoded the same
        /// way the column is stored, so a name containing an apostrophe compares with its encoded
        /// form. The active filter compares against the same XOR expression used in the select.
        /// nameof gives the column names CreatedBy and ModifiedBy.
        /// </summary>
        private static Query AddSimpleFilters(Query query, TaskGroupFilter filter) =>
            query
                .DefaultIntFilter(filter.Id, "TaskGroupID")
                .DefaultStringFilter(filter.Name, "TaskGroupDesc", encoder: LegacyEncoding.StringAsDoubledApostropheHtml.Encode)
                .DefaultFloatFilter(filter.DisplayOrder, "TaskGroupDisplayOrder")
                .DefaultFloatFilter(filter.DependencyOrder, "TaskGroupDependencyOrder")
                .DefaultBooleanFilterRaw(filter.IsActive, "1 ^ TaskGroupInactive = ?")
                .DefaultStringFilter(filter.CreatedBy, nameof(filter.CreatedBy), encoder: LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
                .DefaultDateFilter(filter.CreatedDate, nameof(filter.CreatedDate))
                .DefaultStringFilter(filter.ModifiedBy, nameof(filter.ModifiedBy), encoder: LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Encode)
                .DefaultDateFilter(filter.ModifiedDate, nameof(filter.ModifiedDate));

        /// <summary>
        /// The row type that Search reads results into. It adds TotalItems to the view fields so it
        /// meets IPagedSql.
        /// </summary>
        private class PagedViewTaskGroup : ViewTaskGroup, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
