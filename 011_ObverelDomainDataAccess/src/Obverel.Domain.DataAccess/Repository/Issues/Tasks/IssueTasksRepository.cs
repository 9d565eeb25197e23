/*
 * Reads and writes issue task rows in a SQL database through Dapper. Most statements are built
 * with SqlKata and turned into SQL plus named bindings by the base class's Compile. Search widens
 * the caller's sort list, builds a paged query through IssueTasksQueryBuilder and its extensions,
 * and maps each row to a view model with AutoMapper. Create and Delete change IssuesTasks rows,
 * and GetTasksAvailability works out which tasks of an issue can be worked on now. The remaining
 * methods pass notification, history and calendar clean-up work to stored procedures or raw SQL,
 * all over the one connection handed to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Dapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.DataAccess.Models.Issues.Tasks;
using SqlKata;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.Issues.Tasks
{
    public class IssueTasksRepository : DapperRepository, IIssueTasksRepository, IExistingEntityRepository<int>
    {
        /// <summary>
        /// Used only by TransformQueriedIssueTaskToViewIssueTask to turn paged rows into
        /// ViewIssueTask objects.
        /// </summary>
        private readonly IMapper _mapper;

        public IssueTasksRepository(
            IDbConnection connection,
            ILogger<IssueTasksRepository> logger,
            IMapper mapper) : base(connection, logger)
        {
            _mapper = mapper;
        }

        public async Task<Paged<ViewIssueTask>> Search(IssueTaskRootFilter filter)
        {
            // Done first so that every builder step below sees the widened sort list rather than
            // the caller's.
            var tasksFilter = AddTextAndIidToSort(filter);

            var query = IssueTasksQueryBuilder
                .GetIssuesTasksBaseQuery(tasksFilter)
                .AddFiltersAndOptionalJoins(tasksFilter.Sorts, tasksFilter.Filter)
                .AddPaging(tasksFilter);

            var sql = Compile(query);

            // Each row goes through the transform, which yields null for rows whose Iid is 0.
            var pagedResponse = await _connection.QueryPagedResourceAsync<PagedQueriedViewIssueTask, ViewIssueTask>(sql, TransformQueriedIssueTaskToViewIssueTask);

            return pagedResponse;
        }

        public async Task<int> Create(CreateIssueTaskData issueTask)
        {
            // When a user number is given, the insert looks up the matching UserID inside the same
            // statement; otherwise the literal NULL is written and that parameter is never
            // referenced.
            var assignedByUserIidSelectStatement = issueTask.AssignedByUserIid.HasValue
                ? $"(SELECT UserID FROM Users WHERE UserNbr = @{nameof(issueTask.AssignedByUserIid)})"
                : "NULL";
            var completedByUserIidSelectStatement = issueTask.CompletedByUserIid.HasValue
                ? $"(SELECT UserID FROM Users WHERE UserNbr = @{nameof(issueTask.CompletedByUserIid)})"
                : "NULL";

            // The OUTPUT clause captures the new IssuesTasksID into a table variable, and the
            // trailing SELECT returns it as the scalar. TaskID is always written as 0, and the
            // placeholders come from nameof, so they stay in step with the anonymous parameter
            // object below.
            var executeScalarSql = $@"
                DECLARE @Iids TABLE([IssuesTasksID] INTEGER);
                INSERT INTO [IssuesTasks]
                    ([IssueNbr], [AssignedToIid], [AssignedBy], [AssignedDate], [CompletedBy], [CompletedDate], [TaskID], [TextTask], [Note], [DueDate], [DisplayOrder], [DependencyOrder], [TimeNoteId], [TaskType], [Response], [CancelOnYes], [CancelOnNo], [CancelOnNA], [TaskGroupOnYes], [TaskGroupOnNo], [TaskGroupOnNA], [CloseOnYes], [CloseOnNo], [CloseOnNA], [SubStatusOnYes], [SubStatusOnNo], [SubStatusOnNA])
                    OUTPUT INSERTED.[IssuesTasksID] INTO @Iids
                    VALUES (@{nameof(issueTask.IssueNumber)} 
                        , @{nameof(issueTask.AssignedToUserIid)} 
                        , {assignedByUserIidSelectStatement} 
                        , @{nameof(issueTask.AssignedDate)} 
                        , {completedByUserIidSelectStatement} 
                        , @{nameof(issueTask.CompletedDate)} 
                        , 0 
                        , @{nameof(issueTask.Text)} 
                        , @{nameof(issueTask.Note)} 
                        , @{nameof(issueTask.DueDate)} 
                        , @{nameof(issueTask.DisplayOrder)} 
                        , @{nameof(issueTask.DependencyOrder)} 
                        , @{nameof(issueTask.TimeNoteIid)} 
                        , @{nameof(issueTask.TaskType)} 
                        , @{nameof(issueTask.Response)} 
                        , @{nameof(issueTask.CancelOnYes)} 
                        , @{nameof(issueTask.CancelOnNo)} 
                        , @{nameof(issueTask.CancelOnNA)} 
                        , @{nameof(issueTask.TaskGroupOnYesIid)} 
                        , @{nameof(issueTask.TaskGroupOnNoIid)} 
                        , @{nameof(issueTask.TaskGroupOnNAIid)} 
                        , @{nameof(issueTask.CloseOnYes)} 
                        , @{nameof(issueTask.CloseOnNo)} 
                        , @{nameof(issueTask.CloseOnNA)} 
                        , @{nameof(issueTask.SubStatusOnYesIid)} 
                        , @{nameof(issueTask.SubStatusOnNoIid)} 
                        , @{nameof(issueTask.SubStatusOnNAIid)});
                SELECT [IssuesTasksID] FROM @Iids;
                ";
            
            // TaskType and Response are sent as their description strings rather than enum
            // numbers; the scalar read back is the IssuesTasksID selected from @Iids.
            var rowsModified = await _connection.ExecuteScalarAsync<int>(
                executeScalarSql,
                new
                {
                    issueTask.IssueNumber,
                    issueTask.AssignedToUserIid,
                    issueTask.AssignedByUserIid,
                    issueTask.AssignedDate,
                    issueTask.CompletedByUserIid,
                    issueTask.CompletedDate,
                    issueTask.Text,
                    issueTask.Note,
                    issueTask.DueDate,
                    issueTask.DisplayOrder,
                    issueTask.DependencyOrder,
                    issueTask.TimeNoteIid,
                    TaskType = issueTask.TaskType.GetDescription(),
                    Response = issueTask.Response.GetDescription(),
                    issueTask.CancelOnYes,
                    issueTask.CancelOnNo,
                    issueTask.CancelOnNA,
                    issueTask.TaskGroupOnYesIid,
                    issueTask.TaskGroupOnNoIid,
                    issueTask.TaskGroupOnNAIid,
                    issueTask.CloseOnYes,
                    issueTask.CloseOnNo,
                    issueTask.CloseOnNA,
                    issueTask.SubStatusOnYesIid,
                    issueTask.SubStatusOnNoIid,
                    issueTask.SubStatusOnNAIid
                },
                commandType: CommandType.Text);

            return rowsModified;
        }

        public async Task Delete(int iid)
        {
            // SQLKata objects
            var deleteQuery = new Query("IssuesTasks")
                .AsDelete()
                .Where("IssuesTasksID", iid);

            var sql = Compile(deleteQuery);

            // This SHOULD only delete 1 row
            var _ = await _connection.ExecuteAsync(sql.Sql, sql.NamedBindings);
        }

        /// <summary>
        /// Builds three CTEs over one issue's tasks and returns, for each task, its id, assignee
        /// and a 1/0 availability flag.
        /// </summary>
        public async Task<IEnumerable<TaskAvailability>> GetTasksAvailability(int issueNumber)
        {
            // SQLKata objects
            var baseTaskQuery = new Query("IssuesTasks AS bt")
                .Select("bt.IssueNbr", "bt.IssuesTasksID", "bt.DependencyOrder", "bt.CompletedDate", "bt.AssignedToIid")
                .Where("bt.IssueNbr", issueNumber);
                
            // For each open issue, finds the smallest DependencyOrder among incomplete tasks with
            // an order above 0, which marks the next step in the chain. Example: incomplete orders
            // 1, 2, 2 give 1, and once the order-1 task is completed they give 2.
            var lowestTaskDependencyQuery = new Query("BaseTasks AS bt")
                .Join("Issues AS i", "bt.IssueNbr", "i.IssueNbr")
                .Select("bt.IssueNbr")
                .SelectRaw("MIN(bt.DependencyOrder) as MinimumDependencyOrder")
                .Where("i.IsOpen", 1)
                .WhereNull("bt.CompletedDate")
                .Where("bt.DependencyOrder", ">", 0)
                .GroupBy("bt.IssueNbr");

            // A task is available only when its issue is open and it is incomplete, and then only
            // if it has no dependency (order 0) or sits at the lowest open order. COALESCE turns a
            // missing lowest order into 0, which matches only order-0 tasks. In the example above,
            // tasks at orders 0 and 1 are available and both order-2 tasks are not, while a closed
            // issue or a completed task always gives 0.
            var taskAvailableQuery = new Query("BaseTasks AS bt")
                .Join("Issues as i", "bt.IssueNbr", "i.IssueNbr")
                .LeftJoin("LowestTaskDependencyQuery AS ltd", "bt.IssueNbr", "ltd.IssueNbr")
                .Select("bt.IssuesTasksID", "bt.AssignedToIid")
                .SelectRaw($@"
                    CASE
                        WHEN i.IsOpen = 1 AND bt.CompletedDate IS NULL THEN 
                            CASE bt.DependencyOrder
                                WHEN 0 THEN 1
                                WHEN COALESCE(ltd.MinimumDependencyOrder, 0) THEN 1
                                ELSE 0
                            END
                        ELSE 0
                    END AS IsTaskAvailable");

            // The CTEs are attached to the outer query so BaseTasks, LowestTaskDependencyQuery and
            // TaskAvailable can refer to one another by name. The issueNumber filter in BaseTasks
            // limits all three to one issue.
            var query = new Query("TaskAvailable AS ta")
                .With("BaseTasks", baseTaskQuery)
                .With("LowestTaskDependencyQuery", lowestTaskDependencyQuery)
                .With("TaskAvailable", taskAvailableQuery)
                .Select("ta.IssuesTasksID", "ta.AssignedToIid", "ta.IsTaskAvailable")
                .Select("ta.IsTaskAvailable");

            var sql = Compile(query);

            // Columns are mapped by name onto TaskAvailability.
            return await _connection.QueryAsync<TaskAvailability>(sql.Sql, sql.NamedBindings);
        }

        /// <summary>
        /// The three notification methods differ only in the event type string passed to
        /// sp_EmailBuild_Format.
        /// </summary>
        public async Task SendTaskCancelledNotifications(string initiatingUserId, int issueIid, int issueTaskIid)
        {
            await SendNotificationEmail(initiatingUserId, issueIid, "taskcancelled", issueTaskIid);
        }

        public async Task SendTaskAssignedNotifications(string initiatingUserId, int issueIid, int issueTaskIid)
        {
            await SendNotificationEmail(initiatingUserId, issueIid, "taskassigned", issueTaskIid);
        }

        public async Task SendTaskCompletedNotifications(string initiatingUserId, int issueIid, int issueTaskIid)
        {
            await SendNotificationEmail(initiatingUserId, issueIid, "taskcompleted", issueTaskIid);
        }

        /// <summary>
        /// Hands both availability snapshots to sp_IssuesTasks_Notify in one call; the initiating
        /// user goes in the parameter named response.
        /// </summary>
        public async Task SendTaskAvailableNotifications(string initiatingUserId, int issueIid, string beforeAvailabilityXml, string afterAvailabilityXml)
        {
            const string storedProcedure = "sp_IssuesTasks_Notify";

            await _connection.ExecuteAsync(storedProcedure, new
            {
                response = initiatingUserId,
                numberIn = issueIid,
                beforeAvailabilityXml,
                afterAvailabilityXml
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Of the procedure's wide parameter list, only the issue, task, user and comment carry
        /// data here. The task text travels as commentsIn while taskIn stays empty, and every other
        /// parameter is blank, zero, null or false, apart from frmIssNbrIn, which is true.
        /// </summary>
        public async Task UpdateTaskHistoryForTaskAddedToIssue(int issueIid, int issueTaskIid, string taskText, string initiatingUserId)
        {
            const string storedProcedure = "sp_IssuesTasksHistory_Execute";

            await _connection.ExecuteAsync(storedProcedure, new
            {
                numberIn = issueIid,
                response = initiatingUserId,
                taskIidIn = issueTaskIid,
                taskIn = "",
                fileNameIn = "",
                meetingIidIn = 0,
                reportIidIn = 0,
                releaseDateIn = (DateTime?)null,
                fieldIn = "",
                qtyIn = "",
                costIn = 0,
                commentsIn = taskText,
                contractIn = "",
                changedIn = false,
                deletedIn = false,
                patchesIn = false,
                installIn = false,
                defectLogIn = false,
                fixReportIn = false,
                emailTechIn = false,
                emailStaffIn = false,
                emailUserIn = false,
                schedDateIn = false,
                schedTimeIn = false,
                attachIn = false,
                frmIssNbrIn = true
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Records the deletion in the issue history. The task label is one-based, so displayOrder
        /// 0 is written as Task #1, and the old value is shown as (blank).
        /// </summary>
        public async Task UpdateTaskHistoryForTaskDeletedFromIssue(int issueIid, int issueTaskIid, int displayOrder, string initiatingUserId)
        {
            const string storedProcedure = "sp_IssueHistory_Ins";

            await _connection.ExecuteAsync(storedProcedure, new
            {
                numberIn = issueIid,
                action = "Task Deleted",
                field = $"Task #{displayOrder+1}",
                fromIn = "(blank)",
                response = initiatingUserId,
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Runs a COUNT over IssuesTasks for the id; any count above 0 means the task exists.
        /// </summary>
        public async Task<bool> DoesExist(int id)
        {
            // SQLKata objects
            var baseQuery = new Query("IssuesTasks")
                .Where("IssuesTasksID", id);

            var query = baseQuery.AsCount();

            var sql = Compile(query);

            int count = await _connection.ExecuteScalarAsync<int>(sql.Sql, sql.NamedBindings);

            return count > 0;
        }

        public async Task DeleteDueDateReminderIfAny(int issueTaskIid)
        {
            // A task's deadline event is found by an EventSubType of the form TaskDueDate (id),
            // for example TaskDueDate (42) for task 42.
            const string findExistingEventQuery = @"
                SELECT EventID
                    FROM CalEvents e
                    WHERE e.EventType = 'Deadline'
                       AND e.EventSubType = @EventSubType
                ";

            // If several events match, only the first value returned by the scalar read is used.
            var eventIid = await _connection.ExecuteScalarAsync<int>(findExistingEventQuery, new { EventSubType = $"TaskDueDate ({issueTaskIid})" });

            // Only a positive EventID leads to the deletes.
            if (eventIid > 0)
            {
                // Link rows in CalEventUsers and CalEventIssues are removed before the CalEvents
                // row, all in one batch, so no links are left behind for a removed event.
                const string deleteQuery = @"
                    DELETE
                        FROM CalEventUsers
                        WHERE EventID = @eventIid;
                    DELETE
                        FROM CalEventIssues
                        WHERE EventID = @eventIid;
                    DELETE
                        FROM CalEvents
                        WHERE EventID = @eventIid;
                    ";
                await _connection.ExecuteAsync(deleteQuery, new { eventIid });
            }
        }

        /// <summary>
        /// Shared by the three task notification methods; cmnIn is always 0 here.
        /// </summary>
        private async Task SendNotificationEmail(string initiatingUserId, int issueIid, string eventType, int issueTaskIid)
        {
            const string storedProcedure = "sp_EmailBuild_Format";

            await _connection.ExecuteAsync(storedProcedure, new
            {
                response = initiatingUserId,
                numberIn = issueIid,
                eventType,
                cmnIn = 0,
                taskIidIn = issueTaskIid
            }, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Returns the filter unchanged when there are no sorts. Otherwise it returns a new filter
        /// whose sort list copies the caller's and appends Text and then Iid if they are absent,
        /// both in the direction of filter.Sort. Example: [DueDate desc] becomes [DueDate desc,
        /// Text, Iid].
        /// </summary>
        private IssueTaskRootFilter AddTextAndIidToSort(IssueTaskRootFilter filter)
        {
            // Add the Issues Tasks Iid and Task text to the sort list;
            // in the SQLKata extensions, the back end build a
            // composite key order by <task text||issuestask iid> and
            // uses a window function over that data to pull the next /
            // previous tasks from any given task.  Because this
            // intertwines with any provided sort or default sort, it
            // ALWAYS needs to be on the sort list to produce accurate
            // results.
            if (filter.Sorts == null || filter.Sorts.Count == 0)
            {
                return filter;
            }

            // Copying keeps the caller's sort list unmodified.
            var newSorts = new List<Sort<IssueTaskSortOptions>>(filter.Sorts);
                        
            if (newSorts.All(s => s.Field != IssueTaskSortOptions.Text))
            {
                newSorts.Add(new Sort<IssueTaskSortOptions>()
                {
                    Field = IssueTaskSortOptions.Text,
                    Direction = filter.Sort.Direction
                });
            }
            if (newSorts.All(s => s.Field != IssueTaskSortOptions.Iid))
            {
                newSorts.Add(new Sort<IssueTaskSortOptions>()
                {
                    Field = IssueTaskSortOptions.Iid,
                    Direction = filter.Sort.Direction
                });
            }

            // Paging, ReturnAll, Filter and the new sorts are the only values set on the new
            // filter.
            var newFilter = new IssueTaskRootFilter()
            {
                PageNumber = filter.PageNumber,
                PageSize = filter.PageSize,
                ReturnAll = filter.ReturnAll,
                Filter = filter.Filter,
                Sorts = newSorts
            };

            return newFilter;
        }

        /// <summary>
        /// A null row or a row with Iid 0 becomes null instead of a mapped task.
        /// </summary>
        private ViewIssueTask? TransformQueriedIssueTaskToViewIssueTask(PagedQueriedViewIssueTask pagedQueriedViewIssueTask)
        {
            if (pagedQueriedViewIssueTask == null || pagedQueriedViewIssueTask.Iid == 0)
            {
                return null;
            }

            var result = _mapper.Map<ViewIssueTask>(pagedQueriedViewIssueTask);

            return result;
        }
    }
} 
