/*
 * Reads a paged list of task group items, and looks up a single predefined task or task group by
 * id. GetPaged runs the steps in order: it builds one joined query (GetBaseQuery), narrows it by
 * the filter (AddFilters), adds paging, compiles it and runs it. Each row comes back as a
 * PagedTaskGroupItem and goes through MapPagedTaskGroupItemToTaskGroupItem, which decodes the
 * stored text columns. The two lookups by id skip the database when the id is below 1 and return
 * null.
 */
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Tasks;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;
using Microsoft.Extensions.Logging;
using SqlKata;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Tasks
{
    public class PredefinedTaskRepository : DapperRepository, IPredefinedTaskRepository
    {
        public PredefinedTaskRepository(IDbConnection connection, ILogger<PredefinedTaskRepository> logger)
            : base(connection, logger) { }

        /// <summary>
        /// Narrows the query by item id and by group id, on the item table's columns. The query is
        /// changed in place, so this must run on the query that GetPaged then pages and compiles.
        /// </summary>
        private static void AddFilters(TaskGroupItemFilter filter, Query queryDefinition)
        {
            queryDefinition
                .DefaultIntFilter(filter.Id, "it.TaskGroupItemID")
                .DefaultIntFilter(filter.TaskGroupId, "it.TaskGroupID");
        }

        /// <summary>
        /// Turns a row read from the database into the public model. Text columns are decoded with
        /// the same legacy encoder they were stored with. User display names use the HTML encoder
        /// that excludes apostrophes; descriptions, task text and sub-status names use the
        /// doubled-apostrophe encoder.
        /// </summary>
        private static TaskGroupItem MapPagedTaskGroupItemToTaskGroupItem(PagedTaskGroupItem pagedTaskGroupItem)
        {
            // An Id of 0 gives null instead of a model.
            if (pagedTaskGroupItem.Id != 0)
            {
                return new TaskGroupItem
                {
                    Id = pagedTaskGroupItem.Id,
                    TaskGroupId = pagedTaskGroupItem.TaskGroupId,
                    TaskGroupDescription = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.TaskGroupDescription),
                    TaskGroupDisplayOrder = pagedTaskGroupItem.TaskGroupDisplayOrder,
                    TaskCount = pagedTaskGroupItem.TaskCount,
                    TaskId = pagedTaskGroupItem.TaskId,
                    Task = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.Task),
                    TextTask = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.TextTask),
                    TaskType = pagedTaskGroupItem.TaskType,
                    AssignedById = pagedTaskGroupItem.AssignedById,
                    AssignedByName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(pagedTaskGroupItem.AssignedByName),
                    AssignedToId = pagedTaskGroupItem.AssignedToId,
                    AssignedToName = LegacyEncoding.HtmlEncoderExcludingApostropheAndIncludingBrackets.Decode(pagedTaskGroupItem.AssignedToName),
                    AssignedDate = pagedTaskGroupItem.AssignedDate,
                    CancelOnYes = pagedTaskGroupItem.CancelOnYes,
                    CancelOnNo = pagedTaskGroupItem.CancelOnNo,
                    CancelOnNa = pagedTaskGroupItem.CancelOnNa,
                    CloseOnYes = pagedTaskGroupItem.CloseOnYes,
                    CloseOnNo = pagedTaskGroupItem.CloseOnNo,
                    CloseOnNa = pagedTaskGroupItem.CloseOnNa,
                    CompletedDate = pagedTaskGroupItem.CompletedDate,
                    DependencyOrder = pagedTaskGroupItem.DependencyOrder,
                    DisplayOrder = pagedTaskGroupItem.DisplayOrder,
                    DueDate = pagedTaskGroupItem.DueDate,
                    Note = pagedTaskGroupItem.Note,
                    SubStatusIdOnYes = pagedTaskGroupItem.SubStatusIdOnYes,
                    SubStatusIdOnNo = pagedTaskGroupItem.SubStatusIdOnNo,
                    SubStatusIdOnNa = pagedTaskGroupItem.SubStatusIdOnNa,
                    SubStatusOnYesName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.SubStatusOnYesName),
                    SubStatusOnNoName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.SubStatusOnNoName),
                    SubStatusOnNaName = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.SubStatusOnNaName),
                    TaskGroupIdOnYes = pagedTaskGroupItem.TaskGroupIdOnYes,
                    TaskGroupDescriptionOnYes = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.TaskGroupDescriptionOnYes),
                    TaskGroupIdOnNo = pagedTaskGroupItem.TaskGroupIdOnNo,
                    TaskGroupDescriptionOnNo = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.TaskGroupDescriptionOnNo),
                    TaskGroupIdOnNa = pagedTaskGroupItem.TaskGroupIdOnNa,
                    TaskGroupDescriptionOnNa = LegacyEncoding.StringAsDoubledApostropheHtml.Decode(pagedTaskGroupItem.TaskGroupDescriptionOnNa)
                };
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Starts from TaskGroups and left-joins each group's items. It also joins the users who
        /// assigned the item and who it is assigned to, the linked task, the groups to go to on a
        /// Yes, No or NA answer, and the sub-statuses for those answers. The Yes, No and NA joins
        /// each use their own alias of the same table, so all three descriptions can be selected
        /// side by side. Because of the WhereRaw at the end, a group with no items produces a row
        /// whose item id is NULL. ISNULL turns that into 0, so the row is filtered out, and only
        /// groups that have items appear.
        /// </summary>
        private static Query GetBaseQuery() =>
            new Query("TaskGroups AS tg")
                .Select(
                    "it.TaskGroupItemID AS Id",
                    "it.TaskGroupID AS TaskGroupId",
                    "tg.TaskGroupDesc AS TaskGroupDescription",
                    "tg.TaskGroupDisplayOrder AS TaskGroupDisplayOrder",
                    "it.TaskGroupItemType AS TaskType",
                    "it.CancelOnYes AS CancelOnYes",
                    "it.CancelOnNo AS CancelOnNo",
                    "it.CancelOnNA AS CancelOnNa",
                    "it.TaskGroupOnYes AS TaskGroupIdOnYes",
                    "it.TaskGroupOnNo AS TaskGroupIdOnNo",
                    "it.TaskGroupOnNA AS TaskGroupIdOnNa",
                    "it.CloseOnYes AS CloseOnYes",
                    "it.CloseOnNo AS CloseOnNo",
                    "it.CloseOnNA AS CloseOnNa",
                    "it.SubStatusOnYes AS SubStatusIdOnYes",
                    "it.SubStatusOnNo AS SubStatusIdOnNo",
                    "it.SubStatusOnNA AS SubStatusIdOnNa",
                    "ssy.SubStatus AS SubStatusOnYesName",
                    "ssn.SubStatus AS SubStatusOnNoName",
                    "ssna.SubStatus AS SubStatusOnNaName",
                    "it.TaskID",
                    "t.Task",
                    "it.TaskGroupItemDesc AS TextTask",
                    "it.TaskGroupItemNote AS Note",
                    "it.TaskGroupItemDueDate AS DueDate",
                    "it.TaskGroupItemDisplayOrder AS DisplayOrder",
                    "it.TaskGroupItemDependencyOrder AS DependencyOrder",
                    "u1.DisplayName AS AssignedByName",
                    "it.TaskGroupItemAssignedDate AS AssignedDate",
                    "it.TaskGroupItemCompletedDate AS CompletedDate",
                    "it.TaskGroupItemAssignedBy AS AssignedById",
                    "it.TaskGroupItemAssignedTo AS AssignedToId",
                    "tgy.TaskGroupDesc AS TaskGroupDescriptionOnYes",
                    "tgn.TaskGroupDesc AS TaskGroupDescriptionOnNo",
                    "tgna.TaskGroupDesc AS TaskGroupDescriptionOnNa"
                )
                .SelectRaw("CASE it.TaskGroupItemAssignedTo WHEN '--Submitter--' Then '--Submitter--' WHEN '--AssignedTo--' THEN '--AssignedTo--' ELSE u2.DisplayName END AS AssignedToName")
                .SelectRaw("ISNULL((SELECT COUNT(TaskGroupItemID) FROM TaskGroupItems WHERE TaskGroupID = it.TaskGroupID), 0) AS TaskCount")
                .LeftJoin("TaskGroupItems AS it", "it.TaskGroupID", "tg.TaskGroupID")
                .LeftJoin("Users AS u1", "u1.UserID", "it.TaskGroupItemAssignedBy")
                .LeftJoin("Users As u2", "u2.UserID", "it.TaskGroupItemAssignedTo")
                .LeftJoin("Tasks As t", "t.TaskID", "it.TaskID")
                .LeftJoin("TaskGroups As tgy", "tgy.TaskGroupID", "it.TaskGroupOnYes")
                .LeftJoin("TaskGroups As tgn", "tgn.TaskGroupID", "it.TaskGroupOnNo")
                .LeftJoin("TaskGroups As tgna", "tgna.TaskGroupID", "it.TaskGroupOnNA")
                .LeftJoin("SubStatus As ssy", "ssy.SubStatusID", "it.SubStatusOnYes")
                .LeftJoin("SubStatus As ssn", "ssn.SubStatusID", "it.SubStatusOnNo")
                .LeftJoin("SubStatus As ssna", "ssna.SubStatusID", "it.SubStatusOnNA")
                .WhereRaw("ISNULL(it.TaskGroupItemID,0) <> 0");

        /// <summary>
        /// Ids below 1 return null without a query. Otherwise the result is the first Tasks row
        /// with that id, or null if none exists.
        /// </summary>
        public async Task<PredefinedTask> GetTaskById(int id)
        {
            if (id < 1)
            {
                return null;
            }

            return await QueryFirstOrDefaultAsync<PredefinedTask>(@"
                    SELECT TaskID AS Id, Task AS Name
                        FROM Tasks
                        WHERE TaskID = @id
                ", new { id });
        }

        /// <summary>
        /// Works the same way as GetTaskById, but reads TaskGroups and maps TaskGroupDesc to Name.
        /// </summary>
        public async Task<TaskGroup> GetGroupById(int id)
        {
            if (id < 1)
            {
                return null;
            }

            return await QueryFirstOrDefaultAsync<TaskGroup>(@"
                    SELECT TaskGroupID AS Id, TaskGroupDesc AS Name
                        FROM TaskGroups
                        WHERE TaskGroupID = @id
                ", new { id });
        }

        /// <summary>
        /// The steps run in a fixed order: filters first, then paging, then compile. Paging is
        /// added to the query after it has been narrowed, so the pages cover only the filtered
        /// rows.
        /// </summary>
        public async Task<Paged<TaskGroupItem>> GetPaged(TaskGroupItemFilter filter)
        {
            var pagedQuery = GetBaseQuery();

            AddFilters(filter, pagedQuery);

            pagedQuery = pagedQuery.AddPaging(filter);

            var compiledQuery = Compile(pagedQuery);

            return await _connection.QueryPagedResourceAsync<PagedTaskGroupItem, TaskGroupItem>(compiledQuery, MapPagedTaskGroupItemToTaskGroupItem);
        }

        /// <summary>
        /// The row type that query results are read into. It adds TotalItems to the item fields so
        /// it meets IPagedSql for the paged query helper.
        /// </summary>
        private class PagedTaskGroupItem : TaskGroupItem, IPagedSql
        {
            public int TotalItems { get; set; }
        }
    }
}
