/*
 * Creates a task on an issue and returns its view, running checks in a fixed order: the tasks
 * feature switch, the task-management claim, insert rights on the issue, then the FluentValidation
 * validator. Once they pass, the request is copied into a data model, stamped for cancel responses
 * and rerouted for out-of-office assignees. The task is then inserted, and the issue activity and
 * task history are updated, inside one transaction. Cancellation, assignment, completion and
 * availability notifications follow only if the response is still a success afterwards. Every
 * failure is reported through the shared ServiceLayerResponse, and any exception is logged and
 * turned into a translated Error.
 */
using FluentValidation;

using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Models.Issues.Tasks;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.OutOfOffice.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Automation.OutOfOffice;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.Tasks;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Transactions;

using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Tasks;

/// <summary>
/// Holds no per-call state, so one instance can serve several Create calls; each call builds its
/// own response, data model and timestamp.
/// </summary>
public class CreateIssueTaskInteractor : ICreateIssueTaskInteractor
{
    private readonly ILogger<CreateIssueTaskInteractor> _logger;
    private readonly ITransactionManager _transactionManager;
    /// <summary>
    /// Read twice per call: once for the tasks feature switch, and again synchronously for the
    /// email parameter that gates assignment and completion notifications.
    /// </summary>
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly IValidator<CreateIssueTask> _createIssueTaskValidator;
    private readonly IIssueTasksRepository _issueTasksRepository;
    private readonly IUserRepository _userRepository;
    private readonly IOutOfOfficeRepository _outOfOfficeRepository;
    private readonly IIssueRepository _issueRepository;
    private readonly ICachedLabelTranslator _cachedLabelTranslator;
    private readonly IIssueVisibility _issueVisibility;
    private readonly IDateInteractor _dateInteractor;
    /// <summary>
    /// Checks insert rights on the specific issue, while the claims authorizer below checks the
    /// general task-management claim.
    /// </summary>
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IClaimsAuthorizer _claimsAuthorizer;

    public CreateIssueTaskInteractor(
        ILogger<CreateIssueTaskInteractor> logger,
        ITransactionManager transactionManager,
        ICachedParametersRepository cachedParametersRepository,
        IValidator<CreateIssueTask> createIssueTaskValidator,
        IIssueTasksRepository issueTaskRepository,
        IUserRepository userRepository,
        IOutOfOfficeRepository outOfOfficeRepository,
        ICachedLabelTranslator labelTranslator,
        IIssueRepository issueRepository,
        IIssueVisibility issueVisibility,
        IDateInteractor dateInteractor,
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        IClaimsAuthorizer claimsAuthorizer)
    {
        _logger = logger;
        _transactionManager = transactionManager;
        _cachedParametersRepository = cachedParametersRepository;
        _createIssueTaskValidator = createIssueTaskValidator;
        _issueTasksRepository = issueTaskRepository;
        _userRepository = userRepository;
        _outOfOfficeRepository = outOfOfficeRepository;
        _issueRepository = issueRepository;
        _issueVisibility = issueVisibility;
        _dateInteractor = dateInteractor;
        _cachedLabelTranslator = labelTranslator;
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _claimsAuthorizer = claimsAuthorizer;
    }
    public async Task<ServiceLayerResponse<ViewIssueTask>> Create(CreateIssueTask createIssueTask, IUserIds initiatingUser)
    {
        // A null issue number becomes 0 here; this value is used only for the availability
        // snapshot taken before the insert.
        int issueNumber = createIssueTask.IssueNumber.GetValueOrDefault();
        ServiceLayerResponse<ViewIssueTask> response = new();
        // Taken once so the completion stamp, assignment stamp and issue activity update all carry
        // the same time.
        DateTime currentDateTime = _dateInteractor.GetNow();

        try
        {
            // The feature check writes a Conflict into the response instead of returning a flag,
            // so success has to be read from the response afterwards.
            await ValidateTaskFeatureIsEnabled(response);

            if (!response.IsSuccess)
            {
                return response;
            }

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.TaskManagement, initiatingUser))
            {
                return response.AddInfo<Unauthorized>("User is not authorized to create tasks.");
            }

            // A failed insert check on the issue returns NotFound with no message, unlike the
            // claim check above, which returns Unauthorized with text.
            if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.Insert, createIssueTask.IssueNumber.ToString()!, initiatingUser))
            {
                return response.AddInfo<NotFound>();
            }

            // The data model is built before validation but changed only after it passes, so a
            // failed request leaves no side effects.
            CreateIssueTaskData taskData = GetCreateIssueTaskData(createIssueTask);

            // The validator reads the caller from RootContextData under the key "InitiatingUser",
            // so rules that depend on the user must use that exact key.
            ValidationContext<CreateIssueTask> validationContext = new ValidationContext<CreateIssueTask>(createIssueTask)
            {
                RootContextData = { ["InitiatingUser"] = initiatingUser }
            };
            await response.AddValidationAsync(_createIssueTaskValidator, validationContext);

            if (!response.IsSuccess)
            {
                return response;
            }

            // Validation has already run on the request as sent, so an out-of-office substitute
            // assignee chosen here is not checked by that validator.
            await UpdateTaskModelBasedOnResponseAndAssignedTo(taskData, currentDateTime, initiatingUser.Iid);

            // Snapshot of task availability before the insert; SendTaskAvailabilityNotifications
            // compares it with a snapshot taken after, so it must be read before the transaction
            // runs.
            string beforeAvailability = await _issueTasksRepository.GetTaskAvailabilitiesAsXmlString(issueNumber);

            (ViewIssueTask? newTask, ViewIssue? issue) = await CreateIssueTaskInTransaction(initiatingUser, taskData, response, currentDateTime);

            if (!response.IsSuccess)
            {
                return response;
            }

            // The four notification calls run after the transaction and outside the try's early
            // returns, so they only fire for a committed, successful creation.
            await SendTaskCanceledNotificationsIfNeeded(initiatingUser, newTask);

            await SendTaskAssignedNotificationsIfNeeded(initiatingUser, issue.ShouldSuppressEmailNotifications, newTask);

            await SendTaskCompletedNotificationsIfNeeded(initiatingUser, issue.ShouldSuppressEmailNotifications, newTask);

            await SendTaskAvailabilityNotifications(initiatingUser, newTask, beforeAvailability);

            return response.AddData(newTask);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error creating issue task");

            // The {custom.issue.label} placeholder is replaced by the translator with the
            // configured issue label.
            return response.AddInfo<Error>(_cachedLabelTranslator.TranslateLabels("Something went wrong creating the task for the {custom.issue.label}."));
        }
    }

    /// <summary>
    /// Copies every request field into the data model; a null issue number or task type becomes its
    /// default value, so the later stamping and routing steps work on this copy and never on the
    /// request.
    /// </summary>
    private static CreateIssueTaskData GetCreateIssueTaskData(CreateIssueTask createIssueTask)
    {
        return new CreateIssueTaskData
        {
            IssueNumber = createIssueTask.IssueNumber.GetValueOrDefault(),
            AssignedToUserIid = createIssueTask.AssignedToUserIid,
            Text = createIssueTask.Text,
            Note = createIssueTask.Note,
            DueDate = createIssueTask.DueDate,
            DisplayOrder = createIssueTask.DisplayOrder,
            DependencyOrder = createIssueTask.DependencyOrder,
            TimeNoteIid = createIssueTask.TimeNoteIid,
            TaskType = createIssueTask.TaskType.GetValueOrDefault(),
            Response = createIssueTask.Response,
            CancelOnYes = createIssueTask.CancelOnYes,
            CancelOnNo = createIssueTask.CancelOnNo,
            CancelOnNA = createIssueTask.CancelOnNA,
            TaskGroupOnYesIid = createIssueTask.TaskGroupOnYesIid,
            TaskGroupOnNoIid = createIssueTask.TaskGroupOnNoIid,
            TaskGroupOnNAIid = createIssueTask.TaskGroupOnNAIid,
            CloseOnYes = createIssueTask.CloseOnYes,
            CloseOnNo = createIssueTask.CloseOnNo,
            CloseOnNA = createIssueTask.CloseOnNA,
            SubStatusOnYesIid = createIssueTask.SubStatusOnYesIid,
            SubStatusOnNoIid = createIssueTask.SubStatusOnNoIid,
            SubStatusOnNAIid = createIssueTask.SubStatusOnNAIid,
        };
    }

    private async Task ValidateTaskFeatureIsEnabled(ServiceLayerResponse<ViewIssueTask> response)
    {
        // Reads the cached application feature state; when tasks are disabled, only a Conflict is
        // added and the caller stops.
        bool featureState = (await _cachedParametersRepository.GetApplicationFeatureState()).IsTasksEnabled;

        if (!featureState)
        {
            response.AddInfo<Conflict>("Tasks are not enabled.");
        }
    }

    private async Task UpdateTaskModelBasedOnResponseAndAssignedTo(CreateIssueTaskData taskData, DateTime currentDateTime, int initiatingUserIid)
    {
        // A task created with the Cancel response counts as already finished, so it gets a
        // completion date and completer; for example, user 12 creating a cancelled task at 10:00
        // gets CompletedDate 10:00 and CompletedByUserIid 12.
        if (taskData.Response == TaskResponse.Cancel)
        {
            taskData.CompletedDate = currentDateTime;
            taskData.CompletedByUserIid = initiatingUserIid;
        }

        // Zero or null means unassigned; only a real assignee gets routed and stamped with
        // assignment date and assigner.
        if (taskData.AssignedToUserIid is not null && taskData.AssignedToUserIid.Value > 0)
        {
            await AdjustAssignedToUserForOutOfOfficeRouting(taskData);

            // Stamped after routing, so the date and assigner apply to whichever user the routing
            // finally chose.
            taskData.AssignedDate = currentDateTime;
            taskData.AssignedByUserIid = initiatingUserIid;
        }
    }

    /// <summary>
    /// Looks up the assignee's user id, fetches their out-of-office routing and, if it names
    /// another user with a positive IID, swaps the assignee; for example, assignee 5 routed to 9
    /// becomes 9. Routing is followed one step only, so user 9's own routing is not checked.
    /// </summary>
    private async Task AdjustAssignedToUserForOutOfOfficeRouting(CreateIssueTaskData taskData)
    {
        if (taskData.AssignedToUserIid is not null && taskData.AssignedToUserIid > 0)
        {
            string userId = await _userRepository.GetUserId(taskData.AssignedToUserIid.Value);
            ViewOutOfOfficeRouting routing = await _outOfOfficeRepository.GetOutOfOfficeRouting(userId);
            if (routing?.RouteAssignmentTo is not null)
            {
                var newUserIid = routing.RouteAssignmentTo.Iid;
                // We don't want routing to revert to null if we forgot to
                // set the IID. If we wanted to route to nobody we would set
                // the system email as RouteAssignmentTo and then IID will be
                // non-null.
                if (newUserIid is not null && newUserIid > 0)
                {
                    taskData.AssignedToUserIid = routing.RouteAssignmentTo.Iid;
                }
            }
        }
    }

    /// <summary>
    /// Uses the Response on the stored task view rather than the request, so it reflects what the
    /// database returned.
    /// </summary>
    private async Task SendTaskCanceledNotificationsIfNeeded(IUserIds initiatingUser, ViewIssueTask? newTask)
    {
        if (newTask.Response == TaskResponse.Cancel)
        {
            await _issueTasksRepository.SendTaskCancelledNotifications(initiatingUser.Id, newTask.IssueNumber, newTask.Iid);
        }
    }

    private async Task SendTaskAssignedNotificationsIfNeeded(IUserIds initiatingUser, bool shouldSuppressEmailNotifications, ViewIssueTask? newTask)
    {
        // The lifted comparison is false when AssignedToUser is null, so unassigned tasks send
        // nothing; the issue's suppression flag and the application parameter must also allow it.
        if (newTask.AssignedToUser?.Iid > 0 && !shouldSuppressEmailNotifications && _cachedParametersRepository.GetParameterValueAsBoolSync(global::Obverel.Domain.Common.Globals.Globals.ApplicationParameter.EmailTaskAssignedEnabled))
        {
            await _issueTasksRepository.SendTaskAssignedNotifications(initiatingUser.Id, newTask.IssueNumber, newTask.Iid);
        }
    }

    private async Task SendTaskCompletedNotificationsIfNeeded(IUserIds initiatingUser, bool shouldSuppressEmailNotifications, ViewIssueTask? newTask)
    {
        // Fires when the stored task has a completer, which after the Cancel stamping above means
        // cancelled tasks also reach this check.
        if (newTask.CompletedByUser?.Iid > 0 && !shouldSuppressEmailNotifications && _cachedParametersRepository.GetParameterValueAsBoolSync(global::Obverel.Domain.Common.Globals.Globals.ApplicationParameter.EmailTaskAssignedEnabled))
        {
            await _issueTasksRepository.SendTaskCompletedNotifications(initiatingUser.Id, newTask.IssueNumber, newTask.Iid);
        }
    }

    private async Task SendTaskAvailabilityNotifications(IUserIds initiatingUser, ViewIssueTask? newTask, string beforeAvailability)
    {
        // The second availability snapshot is read after the commit, and the repository receives
        // both snapshots to decide which availability changes to notify.
        string afterAvailability = await _issueTasksRepository.GetTaskAvailabilitiesAsXmlString(newTask.IssueNumber);
        await _issueTasksRepository.SendTaskAvailableNotifications(initiatingUser.Id, newTask.IssueNumber, beforeAvailability, afterAvailability);
    }

    private async Task<(ViewIssueTask? newTask, ViewIssue? issue)> CreateIssueTaskInTransaction(IUserIds initiatingUser, CreateIssueTaskData taskData, ServiceLayerResponse<ViewIssueTask> response, DateTime currentDateTime)
    {
        ViewIssueTask? newTask = null;
        ViewIssue? issue = null;
        // The lambda assigns the captured locals, so the results are only set once the transaction
        // manager has run the action.
        await _transactionManager.PerformActionInTransactionAsync(async () =>
        {
            (newTask, issue) = await CreateIssueTask(initiatingUser, taskData, response, currentDateTime);
        });
        return (newTask, issue);
    }

    private async Task<(ViewIssueTask? newTask, ViewIssue? issue)> CreateIssueTask(IUserIds initiatingUser, CreateIssueTaskData taskData, ServiceLayerResponse<ViewIssueTask> response, DateTime currentDateTime)
    {
        // Named tuple returned on either failure path so the caller's deconstruction receives
        // nulls.
        var nullResult = (newTask: (ViewIssueTask?)null, issue: (ViewIssue?)null);
        ViewIssueTask? newTask = await CreateAndRetrieveNewTask(taskData);
        if (newTask is null)
        {
            response.AddInfo<Error>(_cachedLabelTranslator.TranslateLabels($"Something went wrong while creating a task for {{custom.issue.label}} #{taskData.IssueNumber}."));
            return nullResult;
        }

        // The issue search is limited by the initiating user's visibility rules, so an issue the
        // user cannot see yields no result and fails the creation.
        IssueVisibilitySettings issueVisibilitySettings = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);

        // ReturnAll with an Iid filter requests the single issue by number without paging.
        Paged<ViewIssue> advancedSearchResult = await _issueRepository.Search(new AdvancedIssueRootFilter
        {
            ReturnAll = true,
            Filter = new AdvancedIssueFilter
            {
                Iid = taskData.IssueNumber,
            }
        }, issueVisibilitySettings);

        ViewIssue? issue = advancedSearchResult.Items.FirstOrDefault();
        if (issue is null)
        {
            // At this point the task row has already been inserted within the transaction; the
            // error is added to the response, which makes Create return before any notification.
            response.AddInfo<Error>(_cachedLabelTranslator.TranslateLabels($"Something went wrong while creating a task for {{custom.issue.label}} #{taskData.IssueNumber}."));
            return nullResult;
        }

        // Activity and history are updated only after both the task and the issue were found,
        // inside the same transaction action.
        await _issueRepository.UpdateActivityStatus(newTask.IssueNumber, initiatingUser.Id, currentDateTime);
        await _issueTasksRepository.UpdateTaskHistoryForTaskAddedToIssue(newTask.IssueNumber, newTask.Iid, newTask.Text, initiatingUser.Id);

        return (newTask, issue);
    }

    private async Task<ViewIssueTask?> CreateAndRetrieveNewTask(CreateIssueTaskData taskData)
    {
        // Create returns the new task's IID, which is then used to re-read the task through Search
        // so the caller gets the full view, including assigned and completed users.
        var iid = await _issueTasksRepository.Create(taskData);
        ViewIssueTask? newTask = (await _issueTasksRepository.Search(new IssueTaskRootFilter
        {
            ReturnAll = true,
            Filter = new IssueTaskFilter
            {
                Iid = iid,
            }
        })).Items.FirstOrDefault();
        // Null when the search finds no task with the returned IID, which CreateIssueTask reports
        // as an Error.
        return newTask;
    }
}
