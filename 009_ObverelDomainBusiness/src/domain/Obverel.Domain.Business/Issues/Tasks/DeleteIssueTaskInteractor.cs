/*
 * Deletes one task from an issue on behalf of a user and refreshes the issue afterwards. Delete
 * first runs ValidateRequest, which chains three checks: the tasks feature is on, the user holds
 * the DeleteIssueTask claim, and the FluentValidation validator accepts the task id and requested
 * issue id. Delete then checks the claim and the user's access to the issue, and loads the task by
 * its id. Inside one transaction action it writes task history, removes the task and any linked
 * time note, and updates the issue's hours and activity status. Every outcome, exceptions
 * included, comes back as info on the ServiceLayerResponse rather than being thrown.
 */
#nullable enable
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Tasks.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Notes.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Tasks;

public class DeleteIssueTaskInteractor : IDeleteIssueTaskInteractor
{
    private readonly ILogger<CreateIssueTaskInteractor> _logger;
    private readonly ITransactionManager _transactionManager;
    private readonly IIssueTasksRepository _issueTasksRepository;
    private readonly INoteRepository _noteRepository;
    private readonly IIssueRepository _issueRepository;
    /// <summary>
    /// Runs only for delete requests here; it receives a ViewIssueTask with just Iid set, plus the
    /// requested issue id through RootContextData.
    /// </summary>
    private readonly IValidator<ViewIssueTask> _deleteIssueTaskValidator;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IDateInteractor _dateInteractor;
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;

    public DeleteIssueTaskInteractor(
        ILogger<CreateIssueTaskInteractor> logger,
        ITransactionManager transactionManager,
        IIssueTasksRepository issueTasksRepository,
        INoteRepository noteRepository,
        IIssueRepository issueRepository,
        IValidator<ViewIssueTask> deleteIssueTaskValidator,
        IClaimsAuthorizer claimsAuthorizer,
        IDateInteractor dateInteractor,
        ICachedParametersRepository cachedParametersRepository,
        IEntityClaimsAuthorizer entityClaimsAuthorizer)
    {
        _logger = logger;
        _transactionManager = transactionManager;
        _issueTasksRepository = issueTasksRepository;
        _noteRepository = noteRepository;
        _issueRepository = issueRepository;
        _deleteIssueTaskValidator = deleteIssueTaskValidator;
        _claimsAuthorizer = claimsAuthorizer;
        _dateInteractor = dateInteractor;
        _cachedParametersRepository = cachedParametersRepository;
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
    }

    /// <summary>
    /// Returns Success only after the transaction action completes; each earlier exit returns the
    /// response carrying the reason (Conflict, Unauthorized, NotFound or validation messages).
    /// </summary>
    public async Task<ServiceLayerResponse> Delete(int iid, int requestedIssueIid, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        try
        {
            // ValidateRequest writes its failure messages into this same response, so returning it
            // unchanged passes the reason to the caller.
            var validRequest = await ValidateRequest(iid, requestedIssueIid, initiatingUser, response);
            if (!validRequest)
            {
                return response;
            }

            var canDeleteTasks = await _claimsAuthorizer.Authorize(
                AuthorizationClaim.DeleteIssueTask, initiatingUser);
            if (!canDeleteTasks)
            {
                response.AddInfo<Unauthorized>("You are not authorized to delete this task.");
                return response;
            }

            // Access to the issue is checked by its id as a string; a refusal is reported as
            // NotFound with no message, so the user cannot tell an inaccessible issue from a
            // missing one.
            var entityAuthorized = await _entityClaimsAuthorizer.Authorize(
                EntityType.Issue,
                EntityClaim.None,
                requestedIssueIid.ToString(),
                initiatingUser);
            if (!entityAuthorized)
            {
                return response.AddInfo<NotFound>();
            }

            // Only the task Iid is filtered and at most one row is requested; the loaded task's
            // own IssueNumber, not requestedIssueIid, drives the updates below.
            var filter = new IssueTaskRootFilter
            {
                PageSize = 1,
                Filter = new IssueTaskFilter { Iid = iid }
            };
            var issueTaskPage = await _issueTasksRepository.Search(filter);
            var issueTask = issueTaskPage.Items.FirstOrDefault();
            if (issueTask is null)
            {
                _logger.LogError("This Issue Task was unexpectedly not found");
                return response.AddInfo<NotFound>("The task was not found.");
            }

            // Order matters: the history entry uses the task's IssueNumber and DisplayOrder, read
            // before the task is deleted, and the hours and activity updates follow the removal.
            await _transactionManager.PerformActionInTransactionAsync(async () =>
            {
                await _issueTasksRepository.UpdateTaskHistoryForTaskDeletedFromIssue(
                    issueTask.IssueNumber,
                    issueTask.Iid,
                    issueTask.DisplayOrder,
                    initiatingUser.Id);

                await _issueTasksRepository.Delete(iid);

                // The time note is deleted only when TimeNoteIid is set and positive, so null, 0
                // or a negative value skip it.
                if (issueTask.TimeNoteIid.HasValue)
                {
                    if (issueTask.TimeNoteIid.Value > 0)
                    {
                        await _noteRepository.Delete(issueTask.TimeNoteIid.Value);
                    }
                }

                await _issueRepository.UpdateIssueHours(issueTask.IssueNumber);
                await _issueRepository.UpdateActivityStatus(issueTask.IssueNumber, initiatingUser.Id,
                    _dateInteractor.GetNow());
            });


            return response.AddInfo<Success>("Successfully deleted task");
        }
        catch (Exception ex)
        {
            // Failures anywhere, including inside the transaction action, are logged and returned
            // as a generic Error instead of propagating.
            _logger.LogError(ex, "An error occurred while deleting the task from the issue.");
            response.AddInfo<Error>("An error occurred while deleting the task.");
        }

        return response;
    }

    /// <summary>
    /// Each check runs only if the previous one passed, so the response holds the first failure's
    /// messages; the flag carries the combined result despite its name.
    /// </summary>
    private async Task<bool> ValidateRequest(int issueTaskIid, int requestedIssueIid, IUserIds initiatingUser,
        ServiceLayerResponse response)
    {

        var taskFeatureIsValid = await ValidateTaskFeatureIsEnabled(response);

        if (taskFeatureIsValid)
        {
            taskFeatureIsValid = await ValidateUserIsAuthorizedToDeleteTasks(initiatingUser, response);
        }

        if (taskFeatureIsValid)
        {
            taskFeatureIsValid = await ValidateTaskDeleteRequest(issueTaskIid, requestedIssueIid, response);
        }

        return taskFeatureIsValid;
    }

    private async Task<bool> ValidateTaskFeatureIsEnabled(ServiceLayerResponse response)
    {
        var state = await _cachedParametersRepository.GetApplicationFeatureState();
        // A false IsTasksEnabled is reported as Conflict rather than Unauthorized, since the
        // request is refused for every user.
        var isApplicationFeatureStateValid = state.IsTasksEnabled;
        if (!isApplicationFeatureStateValid)
        {
            response.AddInfo<Conflict>("Tasks are not enabled.");
            return false;
        }

        return true;
    }

    private async Task<bool> ValidateUserIsAuthorizedToDeleteTasks(IUserIds initiatingUser,
        ServiceLayerResponse response)
    {
        var canDeletetasks = await _claimsAuthorizer.Authorize(
            AuthorizationClaim.DeleteIssueTask, initiatingUser);

        if (!canDeletetasks)
        {
            response.AddInfo<Unauthorized>("You are not authorized to delete this task.");
            return false;
        }

        return true;
    }

    private async Task<bool> ValidateTaskDeleteRequest(int issueTaskIid, int requestedIssueIid, ServiceLayerResponse response)
    {
        var viewModel = new ViewIssueTask
        {
            Iid = issueTaskIid,
        };

        // The validator can read the issue id only under the "RequestedIssueIid" key, so the key
        // must match what its rules look up.
        var context = new ValidationContext<ViewIssueTask>(viewModel)
        {
            RootContextData =
            {
                ["RequestedIssueIid"] = requestedIssueIid
            }
        };

        await response.AddValidationAsync(_deleteIssueTaskValidator, context);

        // IsSuccess reflects every message on the response so far, including those just added by
        // validation.
        return response.IsSuccess;
    }



}
