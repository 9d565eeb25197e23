/*
 * Adds the items of one or more task groups to an issue as tasks, then audits them and may notify
 * users. The public method loads the group items and hands them to ResolveTaskAssignees, which
 * swaps placeholder tokens for real user IDs, applies out-of-office routing and looks up numeric
 * user iids. It then filters assignees through GetValidAssignedToUsersForTasks, so only users
 * holding the task-assignment claim keep their tasks. Task availability is captured as XML before
 * and after the insert so the notification call can compare the two states, and an exception is
 * logged and returned as a Failure entry rather than rethrown.
 */
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.History;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.OutOfOffice.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks;
using System.Linq.Expressions;

namespace Obverel.Domain.Business.Issues.Create
{
    public class IssueTaskCreateInteractor : IIssueTaskCreateInteractor
    {
        private readonly ILogger<IssueTaskCreateInteractor> _logger;
        private readonly IIssueTaskCreateRepository _taskRepository;
        private readonly ITaskGroupRepository _taskGroupRepository;
        private readonly IIssueAuditCreateInteractor _auditCreateInteractor;
        private readonly AutoMapper.IMapper _mapper;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IUserRepository _userRepository;
        private readonly IOutOfOfficeRepository _outOfOfficeRepository;
        private readonly IIssueTasksRepository _issueTasksRepository;

        /// <summary>
        /// Placeholder values a task group item can carry in AssignedTo. They are matched
        /// case-insensitively and replaced with users from TaskGroupAssigneeContext.
        /// </summary>
        private const string SubmitterToken = "--Submitter--";
        private const string AssignedToToken = "--AssignedTo--";

        public IssueTaskCreateInteractor(
            ILogger<IssueTaskCreateInteractor> _logger,
            IIssueTaskCreateRepository _taskRepository,
            ITaskGroupRepository _taskGroupRepository,
            IIssueAuditCreateInteractor _auditCreateInteractor,
            AutoMapper.IMapper _mapper,
            IClaimsAuthorizer _claimsAuthorizer,
            IUserRepository _userRepository,
            IOutOfOfficeRepository _outOfOfficeRepository,
            IIssueTasksRepository _issueTasksRepository)
        {
            this._logger = _logger;
            this._taskRepository = _taskRepository;
            this._taskGroupRepository = _taskGroupRepository;
            this._auditCreateInteractor = _auditCreateInteractor;
            this._mapper = _mapper;
            this._claimsAuthorizer = _claimsAuthorizer;
            this._userRepository = _userRepository;
            this._outOfOfficeRepository = _outOfOfficeRepository;
            this._issueTasksRepository = _issueTasksRepository;
        }

        /// <summary>
        /// Returns an empty response on success. Example: an item assigned to "--Submitter--" with
        /// SubmittedByUserId "u1" goes to "u2" if u1 routes out-of-office work to u2. If u2 lacks
        /// the claim, the task is inserted with AssignedTo null and AssignedToIid 0.
        /// </summary>
        public async Task<ServiceLayerResponse> AddTasksFromTaskGroups(int issueIid, IEnumerable<int> taskGroupIids, TaskGroupAssigneeContext assigneeContext, IUserIds initiatingUser)
        {
            ServiceLayerResponse response = new ServiceLayerResponse();

            try
            {
                List<CreateIssueTask> tasks = (await _taskGroupRepository.GetTaskGroupItems(taskGroupIids)).ToList();

                // Resolve token-based assignees (--Submitter--, --AssignedTo--)
                await ResolveTaskAssignees(tasks, assigneeContext, initiatingUser);

                IEnumerable<string> validAssignedToUsers = await GetValidAssignedToUsersForTasks(tasks);

                // Matching is case-insensitive, so the stored value takes the casing found in the
                // valid list. An empty or unauthorised assignee yields null, and the iid is
                // cleared so the two fields agree.
                tasks.ForEach(task =>
                {
                    // Set the task to have a null assignee if the assignee is not valid
                    task.AssignedTo = validAssignedToUsers.FirstOrDefault(s => s.Equals(task.AssignedTo, System.StringComparison.OrdinalIgnoreCase));
                    if (task.AssignedTo == null)
                    {
                        task.AssignedToIid = 0;
                    }
                });

                // This snapshot has to be taken before the insert, since both snapshots feed the
                // notification call below.
                string? tasksBefore = await _issueTasksRepository.GetTaskAvailabilitiesAsXmlString(issueIid);

                await _taskRepository.InsertIssueTasks(issueIid, tasks);

                string? tasksAfter = await _issueTasksRepository.GetTaskAvailabilitiesAsXmlString(issueIid);

                // One shared context is used for every task's audit record.
                AuditRequestContext context = new AuditRequestContext(OperationType.TaskAdd, null)
                {
                    IssueIid = issueIid,
                    InitiatingUserId = initiatingUser.Id
                };

                // Writes one audit entry per task, in list order, awaiting each in turn.
                foreach (AuditIssueRequest auditRequest in tasks.Select(task => _mapper.Map<AuditIssueRequest>(task)))
                {
                    await _auditCreateInteractor.CreateIssueAudit(context, auditRequest, initiatingUser);
                }

                // The before and after snapshots are still taken when notifications are
                // suppressed.
                if (!assigneeContext.ShouldSuppressEmailNotifications)
                {
                    await _issueTasksRepository.SendTaskAvailableNotifications(initiatingUser.Id, issueIid, tasksBefore, tasksAfter);
                }
            }
            catch (Exception ex)
            {
                // Because the exception is swallowed here, callers must inspect the response for a
                // Failure entry to detect errors.
                _logger.LogError(ex, "An error occurred when creating Issue Tasks.");
                response.AddInfo<Failure>("An error occurred when creating Issue Tasks.");
            }

            return response;
        }

        /// <summary>
        /// Changes the tasks in place. Every task gets AssignedBy set to the initiating user,
        /// whether or not it has an assignee.
        /// </summary>
        private async Task ResolveTaskAssignees(IList<CreateIssueTask> tasks, TaskGroupAssigneeContext assigneeContext, IUserIds initiatingUser)
        {
            foreach (CreateIssueTask task in tasks)
            {
                task.AssignedBy = initiatingUser.Id;

                // If the context has no matching user, the token becomes an empty string, and the
                // validity pass later drops the task's assignee.
                if (string.Equals(task.AssignedTo, SubmitterToken, System.StringComparison.OrdinalIgnoreCase))
                {
                    task.AssignedTo = assigneeContext.SubmittedByUserId ?? string.Empty;
                }
                else if (string.Equals(task.AssignedTo, AssignedToToken, System.StringComparison.OrdinalIgnoreCase))
                {
                    task.AssignedTo = assigneeContext.AssignedToUserId ?? string.Empty;
                }

                if (!string.IsNullOrEmpty(task.AssignedTo))
                {
                    // Reassign the task to the person that the original task assignee has gone OOO for.

                    global::Obverel.Domain.Models.Automation.OutOfOffice.ViewOutOfOfficeRouting? oooRouting = await _outOfOfficeRepository.GetOutOfOfficeRouting(task.AssignedTo);

                    // Only a single routing hop is followed, so the routed-to user's own
                    // out-of-office routing is not checked.
                    if (oooRouting?.RouteAssignmentTo != null && !string.IsNullOrEmpty(oooRouting.RouteAssignmentTo.Id))
                    {
                        task.AssignedTo = oooRouting.RouteAssignmentTo.Id!;
                    }

                    // A user with no iid resolves to 0. Tasks without an assignee skip this lookup
                    // and keep their loaded iid until the validity pass clears it.
                    task.AssignedToIid = await _userRepository.GetUserIidById(task.AssignedTo) ?? 0;
                }
            }
        }

        /// <summary>
        /// Each distinct non-empty assignee is checked once, so several tasks for the same user
        /// cost one authorisation call. The distinct step compares case-sensitively, so "u1" and
        /// "U1" are checked separately.
        /// </summary>
        private async Task<IEnumerable<string>> GetValidAssignedToUsersForTasks(IList<CreateIssueTask> tasks)
        {
            List<string> validAssignedToUsers = new List<string>();

            // We need to find any actual user IDs that tasks have dictated as assignees, and check
            // if the user has permission to be assigned the task. If they do, the assignee is valid.
            foreach (string task in tasks.Select(t => t.AssignedTo).Distinct().Where(s => !string.IsNullOrEmpty(s)))
            {
                if (await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.BeAssignedIssueTasks, task))
                {
                    validAssignedToUsers.Add(task);
                }
            }

            // Holds only authorised IDs, and the caller matches each task's assignee against this
            // list.
            return validAssignedToUsers;
        }
    }
}
