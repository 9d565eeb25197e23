/*
 * Creates an issue from a CreateIssue request and returns the saved issue as a ViewIssue. The
 * request is first validated in stages; before that, a missing submitter and organization are
 * filled in. Next, AssignedTo is replaced with the user picked by assignment routing. Saving and
 * every follow-up step then run inside one transaction, and the new issue is read back through
 * issue search. The same request object is changed along the way (SubmittedBy, OrganizationIid,
 * AssignedTo), and later steps read those changed values. Failures come back as response
 * information rather than exceptions, and unexpected exceptions are logged and turned into one
 * generic error.
 */
using FluentValidation;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Create.Models;
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Notifications.Interfaces;
using Obverel.Domain.Business.Issues.ServiceLevels.Models;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Transactions;
using AutoMapper;

namespace Obverel.Domain.Business.Issues.Create
{
    /// <summary>
    /// Holds only the injected collaborators, so no per-request state outlives a call; everything
    /// for one issue travels in the request and in locals.
    /// </summary>
    public class IssueCreateOrchestrator(
        ILogger<IssueCreateOrchestrator> logger,
        ITransactionManager transactionManager,
        IUserInteractor userInteractor,
        ISaveIssueDataWrapper saveIssueDataWrapper,
        IIssueSubstatusRulesInteractor substatusRulesInteractor,
        IIssueTaskCreateInteractor issueTaskCreateInteractor,
        IIssueFormValidationInteractor issueFormValidationInteractor,
        IValidator<CreateIssue> createIssueValidator,
        IValidator<CreateUdfIssueData> createUdfIssueDataValidator,
        ISubmitIssueNotificationInteractor submitIssueNotificationInteractor,
        IIssueSearchInteractor issueSearchInteractor,
        ISaveIssueHistoryWrapper issueHistoryWrapper,
        IIssueAssignmentRoutingInteractor issueAssignmentRoutingInteractor,
        IUserIdsFactory userIdsFactory,
        IMapper mapper) : IIssueCreateOrchestrator
    {
        private readonly ILogger<IssueCreateOrchestrator> _logger = logger;
        private readonly ITransactionManager _transactionManager = transactionManager;
        private readonly IUserInteractor _userInteractor = userInteractor;
        private readonly ISaveIssueDataWrapper _saveIssueDataWrapper = saveIssueDataWrapper;
        private readonly IIssueSubstatusRulesInteractor _substatusRulesInteractor = substatusRulesInteractor;
        private readonly IIssueTaskCreateInteractor _issueTaskCreateInteractor = issueTaskCreateInteractor;
        private readonly IIssueFormValidationInteractor _issueFormValidationInteractor = issueFormValidationInteractor;
        private readonly IValidator<CreateIssue> _createIssueValidator = createIssueValidator;
        private readonly IValidator<CreateUdfIssueData> _createUdfIssueDataValidator = createUdfIssueDataValidator;
        private readonly ISubmitIssueNotificationInteractor _submitIssueNotificationInteractor = submitIssueNotificationInteractor;
        private readonly IIssueSearchInteractor _issueSearchInteractor = issueSearchInteractor;
        private readonly ISaveIssueHistoryWrapper _issueHistoryWrapper = issueHistoryWrapper;
        private readonly IIssueAssignmentRoutingInteractor _issueAssignmentRoutingInteractor = issueAssignmentRoutingInteractor;
        private readonly IUserIdsFactory _userIdsFactory = userIdsFactory;
        private readonly IMapper _mapper = mapper;

        /// <summary>
        /// Uses an int-typed response internally so it can carry the new issue id from the
        /// transaction to the final search, and wraps only that response's information into the
        /// ViewIssue result on early exits.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewIssue>> CreateIssue(CreateIssue request, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<int>();

            try
            {
                var validationResult = await ValidateRequest(request, initiatingUser);
                response.MergeInformation(validationResult);

                if (!response.IsSuccess)
                {
                    return new ServiceLayerResponse<ViewIssue>().AddInfo(response.Information);
                }

                // Runs after validation, so validators see the caller's AssignedTo while every
                // later step sees the routed user; when routing returns no user, AssignedTo
                // becomes an empty ReferencedUser rather than keeping the caller's value.
                request.AssignedTo = await CheckAssignmentRouting(request, initiatingUser);

                try
                {
                    await _transactionManager.PerformActionInTransactionAsync(
                        async () =>
                    {
                        // A failed step is merged into response and then turned into an exception,
                        // so the failure leaves the transaction action by throwing instead of
                        // returning normally.
                        var result = await CreateIssueInTransaction(request, initiatingUser);
                        response.Merge(result);
                        if (!response.IsSuccess)
                        {
                            throw new InvalidOperationException("Issue creation did not complete");
                        }
                    });
                }
                catch (InvalidOperationException) when (!response.IsSuccess)
                {
                    // The filter handles only the exception thrown for a failed response; an
                    // InvalidOperationException raised while response still reports success falls
                    // through to the outer catch and becomes the generic error.
                    return new ServiceLayerResponse<ViewIssue>().AddInfo(response.Information);
                }

                // The created issue is looked up by the id carried in response.Data as the
                // initiating user; if the search finds nothing, the result has null data but still
                // carries the accumulated information.
                var issueResult = await _issueSearchInteractor.Search(new AdvancedIssueRootFilter
                {
                    Filter = new AdvancedIssueFilter { Iid = response.Data },
                },
                initiatingUser);

                return new ServiceLayerResponse<ViewIssue>()
                    .SetData(issueResult.Data?.FirstOrDefault())
                    .AddInfo(response.Information);
            }
            catch (Exception ex)
            {
                // The exception details go only to the log; the caller receives a fixed message.
                _logger.LogError(ex, "Error creating issue");
                return new ServiceLayerResponse<ViewIssue>().AddInfo<Error>("Error creating issue");
            }
        }

        /// <summary>
        /// Validates in ordered stages and stops at the first failing one: the issue-type form
        /// check, then the AlwaysRequiredFields and SiteAndUserPermissions rule sets, then the
        /// Existence rule set, then UDF data. Submitter and organization are filled in first, so
        /// every stage sees the resolved values. Because the same request instance is returned, the
        /// caller's request also carries these defaults.
        /// </summary>
        private async Task<ServiceLayerResponse<int>> ValidateRequest(CreateIssue request, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<int>();

            string[] initialValidationRules = ["AlwaysRequiredFields", "SiteAndUserPermissions"];
            request = await ResolveNullOrganizationAndSubmitter(request, initiatingUser);

            var issueTypeValidationResult = await _issueFormValidationInteractor.ValidateFormForIssueType(request);
            response.MergeInformation(issueTypeValidationResult);
            if (!response.IsSuccess)
            {
                return response;
            }

            await response.AddValidationWithExclusiveRuleSetsAsync(_createIssueValidator, request, initialValidationRules);
            if (!response.IsSuccess)
            {
                return response;
            }
            await response.AddValidationWithExclusiveRuleSetsAsync(_createIssueValidator, request, ["Existence"]);

            if (!response.IsSuccess)
            {
                return response;
            }

            // UDF validation is skipped entirely when no UDF data was sent.
            if (request.Udfs is not null)
            {
                await response.AddValidationAsync(_createUdfIssueDataValidator, request.Udfs);
            }

            return response;
        }

        /// <summary>
        /// Saves the core issue record to obtain its id, then runs the dependent steps in a fixed
        /// order against that id, stopping at the first failure.
        /// </summary>
        private async Task<ServiceLayerResponse<int>> CreateIssueInTransaction(CreateIssue request, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<int>();

            await response.MergeAsync(() => _saveIssueDataWrapper.SaveIssueData(request, initiatingUser));

            // Continuing is pointless without a positive id, because every later step is keyed on
            // it.
            if (!response.IsSuccess || response.Data <= 0)
            {
                return response;
            }

            var issueId = response.Data;

            // The change flags are true only when both the string Id and the numeric Iid are set;
            // for example, a routed assignee with Id set but Iid 0 yields IsAssignedBeingChanged
            // false.
            var processSubstatusRequest = new ProcessSubStatusRequest
            {
                IssueNumber = issueId,
                IssueTypeId = request.IssueTypeIid,
                SubmitterId = request.SubmittedBy?.Id ?? initiatingUser.Id,
                Substatus = request.SubStatusIid,
                IsAssignedBeingChanged = !request.AssignedTo.Id.IsNullOrEmpty() && request.AssignedTo.Iid != 0,
                IsNextActionBeingChanged = !request.NextActionedTo.Id.IsNullOrEmpty() && request.NextActionedTo.Iid != 0,
                IsNoteBeingAdded = !string.IsNullOrWhiteSpace(request.Note),
                RequestType = RequestType.Open,
            };

            var auditRequest = _mapper.Map<AuditIssueRequest>(request);
            var auditRequestContext = new AuditRequestContext(OperationType.IssueCreate, fieldsToAudit: null)
            {
                IssueIid = issueId,
                InitiatingUserId = initiatingUser.Id,
            };

            // Submitter and assignee are rebuilt from their Id values through the factory, and a
            // missing user passes a null Id.
            var processSlaRequest = new ProcessIssueSlaRequest
            {
                IssueIid = issueId,
                SeverityIid = request.SeverityIid,
                Submitter = _userIdsFactory.Create(request.SubmittedBy?.Id),
                Assignee = _userIdsFactory.Create(request.AssignedTo?.Id),
            };

            // The steps are stored as delegates, so nothing runs until the loop below. Their order
            // matters: UDFs, description and assets come before substatus rules, notes, hours and
            // SLA, and the audit and notification come last. As a result, a notification is sent
            // only after every earlier step has succeeded.
            List<Func<Task<ServiceLayerResponse>>> stepsToProcess =
            [
                () => _saveIssueDataWrapper.SaveUdfIssueData(request.Udfs, issueId),
                () => _saveIssueDataWrapper.SaveDescription(issueId, request, initiatingUser),
                () => AddAssetsIfNeeded(issueId, request, initiatingUser),
                () => _substatusRulesInteractor.ProcessSubstatusRequest(processSubstatusRequest, initiatingUser),
                () => InsertNoteIfNeeded(issueId, request, initiatingUser),
                () => _saveIssueDataWrapper.UpdateHoursOnIssue(issueId),
                () => _saveIssueDataWrapper.IssueSubmitSlaProcess(issueId, processSlaRequest),
                () => AddTaskGroupsFromListUdfs(issueId, request.Udfs, new TaskGroupAssigneeContext
                {
                    SubmittedByUserId = request.SubmittedBy?.Id,
                    AssignedToUserId = request.AssignedTo?.Id,
                    ShouldSuppressEmailNotifications = request.ShouldSuppressEmailNotifications,
                }, initiatingUser),
                () => AuditIssue(auditRequestContext, auditRequest, initiatingUser),
                () => _submitIssueNotificationInteractor.Send(new SubmitIssueNotificationRequest
                {
                    IssueIid = issueId,
                    UserId = initiatingUser.Id,
                    EnteredByUser = request.RequestingUser.Id,
                    AssignedToUser = request.AssignedTo.Id,
                    NextActionByUser = request.NextActionedTo.Id,
                    IsRecurringIssue = false,
                    ShouldSuppressEmailNotifications = request.ShouldSuppressEmailNotifications,
                },
                CancellationToken.None),
            ];

            // Each step's information is merged into the shared response; the first unsuccessful
            // result returns immediately and skips the remaining steps.
            foreach (var stepToProcess in stepsToProcess)
            {
                await response.MergeInformationAsync(stepToProcess);
                if (!response.IsSuccess)
                {
                    return response;
                }
            }

            return response;
        }

        /// <summary>
        /// Fills the submitter from the initiating user when the submitter Id is null or empty, and
        /// that submitter is then used to look up a default organization.
        /// </summary>
        private async Task<CreateIssue> ResolveNullOrganizationAndSubmitter(CreateIssue request, IUserIds initiatingUser)
        {
            if (request.SubmittedBy.Id.IsNullOrEmpty())
            {
                request.SubmittedBy = new() { Id = initiatingUser.Id, Iid = initiatingUser.Iid };
            }

            // Falls back to the submitter's primary organization when none is set.
            if (request.OrganizationIid is null || request.OrganizationIid <= 0)
            {
                var org = await _userInteractor.GetPrimaryOrganizationForUser(request.SubmittedBy.Id);
                request.OrganizationIid = org.Id;
            }

            return request;
        }

        private async Task<ServiceLayerResponse> InsertNoteIfNeeded(int issueIid, CreateIssue request, IUserIds initiatingUser)
        {
            // A note is saved when either labor time is positive or note text is present; for
            // example, 0.5 hours with an empty note still saves, while zero hours and
            // whitespace-only text skip it.
            if (request.LaborTime?.TotalHours > 0 || !string.IsNullOrWhiteSpace(request.Note))
            {
                return await _saveIssueDataWrapper.SaveNote(issueIid, request, initiatingUser);
            }

            // An empty response stands for a successful no-op, so the step loop continues.
            return new ServiceLayerResponse();
        }

        /// <summary>
        /// Creates tasks from task groups configured on selected list UDF items. Information from
        /// the lookup is kept even when no groups are found.
        /// </summary>
        private async Task<ServiceLayerResponse> AddTaskGroupsFromListUdfs(int issueIid, CreateUdfIssueData? udfData, TaskGroupAssigneeContext assigneeContext, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();

            // Check ListUdf fields for a configured active task.
            var listUdfCheckResponse = await CheckListUdfsForActiveTasks(udfData);
            response.MergeInformation(listUdfCheckResponse);

            List<int>? groupIids = listUdfCheckResponse.Data?.ToList();
            // A null or empty group list means none of the selected list items has task groups, so
            // there is nothing to create.
            if (groupIids is null || groupIids.Any() == false)
            {
                return response;
            }

            // Create tasks from any configured task groups for the found list items.
            await response.OnSuccessAsync(async () => await response.MergeInformationAsync(() => _issueTaskCreateInteractor.AddTasksFromTaskGroups(issueIid, groupIids, assigneeContext, initiatingUser)));

            return response;
        }

        private async Task<ServiceLayerResponse> AddAssetsIfNeeded(int issueIid, CreateIssue request, IUserIds initiatingUser)
        {
            // Always calls SaveIssueAssets, whatever AssetIids holds; the submitter falls back to
            // the initiating user as in the substatus request.
            return await _saveIssueDataWrapper.SaveIssueAssets(new IssueAssetSaveRequest
            {
                IssueNumber = issueIid,
                IssueTypeId = request.IssueTypeIid, 
                AssetIIds = request.AssetIids,  
                SubmitterId = request.SubmittedBy?.Id ?? initiatingUser.Id,  
            }, initiatingUser);
        }

        private async Task<ServiceLayerResponse> AuditIssue(AuditRequestContext requestContext, AuditIssueRequest auditRequest, IUserIds initiatingUser)
        {
            // The audit context built earlier supplies the issue id and the IssueCreate operation
            // type.
            return await _issueHistoryWrapper.SaveAuditHistory(requestContext, auditRequest, initiatingUser, null);
        }

        private async Task<ServiceLayerResponse<IEnumerable<int>>> CheckListUdfsForActiveTasks(CreateUdfIssueData? udfData)
        {
            // The wrapper is queried only when UDF data has at least one List or MultiSelectList
            // entry; otherwise a fresh response is returned, and the caller treats its null or
            // empty Data as no groups.
            return udfData is not null && (udfData.List.Any() || udfData.MultiSelectList.Any())
                ? await _saveIssueDataWrapper.CheckListUdfsForActiveTasks(udfData)
                : new ServiceLayerResponse<IEnumerable<int>>();
        }

        private async Task<ReferencedUser> CheckAssignmentRouting(CreateIssue request, IUserIds initiatingUser)
        {
            var response = await _issueAssignmentRoutingInteractor.GetUserToAssign(request, initiatingUser);

            // An empty ReferencedUser stands in for no routed assignee, so AssignedTo is never
            // null after routing.
            return response.Data ?? new ReferencedUser();
        }
    }
}
