/*
 * Saves a new issue, then records its starting history and a time-open entry. SaveIssueData checks
 * the organization, has the repository store the issue and reads back the new id. It hands the
 * shared ServiceLayerResponse to the next-action and substatus history helpers, which take the id
 * from it and merge their own messages into it. The time-open row is inserted last. All of these
 * steps need the id from the first save, which fixes their order. UpdateHoursOnIssue is a separate
 * call to the repository that checks the id first.
 */
using AutoMapper;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using SubstatusHistory = Obverel.Domain.Models.Issue.History.IssueSubstatusHistory.SubstatusHistory;
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Business.Issues.Create;

public class IssueSaveInteractor : IIssueSaveInteractor
{
    private readonly ILogger<IIssueSaveInteractor> _logger;
    private readonly IIssueSaveRepository _issueCreateRepository;
    private readonly ISaveIssueHistoryWrapper _issueHistoryWrapper;

    public IssueSaveInteractor(
        ILogger<IIssueSaveInteractor> logger,
        IIssueSaveRepository issueCreateRepository,
        ISaveIssueHistoryWrapper issueHistoryWrapper)
    {
        _logger = logger;
        _issueCreateRepository = issueCreateRepository;
        _issueHistoryWrapper = issueHistoryWrapper;
    }

    public async Task<ServiceLayerResponse<int>> SaveIssueData(CreateIssue issueData, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<int>();
        try
        {
            // The `is not > 0` pattern rejects 0 and negatives, and a null value as well, before
            // anything is saved.
            if (issueData.OrganizationIid is not > 0)
                return response.AddInfo<Error>("OrganizationIid must be greater than 0.");
            
            // The repository's returned id is read from response.Data by the next check, where 0
            // or a negative value counts as a failed save.
            await response.PerformActionAndSetResultAsync(async () => 
                await _issueCreateRepository.SaveIssueData(issueData));

            if (response.Data <= 0)
                return response.AddInfo<Error>("Failed to save issue data: Invalid Issue Iid returned.");
            
            var issueIid = response.Data;
            
            // Both helpers merge their messages into the same response, so a history Error or
            // Notice reaches the caller even though the issue row already exists.
            await SaveNextActionHistoryIfNeeded(issueData, response, initiatingUser);
            await SaveSubstatusHistoryIfNeeded(issueData, response, initiatingUser);
            
            // No check of the merged history messages comes before this insert, so it runs
            // whenever both history calls return without throwing.
            await _issueCreateRepository.InsertIssuesTimeOpen(issueIid);
        }
        catch (Exception e)
        {
            // An exception after the save can leave the new id in response.Data next to the Error,
            // so Data alone does not mean success.
            _logger.LogError(e, "Error saving issue data");
            response.AddInfo<Error>("Error saving issue data");
        }

        return response;

    }

    /// <summary>
    /// Only the id is validated here; the hours update itself is done entirely by the repository
    /// call.
    /// </summary>
    public async Task<ServiceLayerResponse> UpdateHoursOnIssue(int issueIid)
    {
        var response = new ServiceLayerResponse();
        try
        {
            if (issueIid <= 0)
            {
                return response.AddInfo<Error>("Issue Iid must be greater than 0");
            }

            await _issueCreateRepository.UpdateHoursOnIssue(issueIid);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error updating hours on Issue");
            response.AddInfo<Error>("Error updating hours on Issue");
        }

        return response;
    }

    private async Task SaveNextActionHistoryIfNeeded(CreateIssue issueData, ServiceLayerResponse<int> response, IUserIds initiatingUser)
    {
        // The null-conditional chain gives null when NextActionedTo is missing, and `?? false`
        // turns that into the Notice branch. An assignee with Id "abc" writes a history record,
        // while a missing assignee or an empty Id only adds the Notice.
        if (!issueData.NextActionedTo?.Id.IsNullOrEmpty() ?? false)
        {
            var request = new CreateNextActionHistory
            {
                IssueIid = response.Data,
                AssignedToId = issueData.NextActionedTo?.Id,
                AssignedById = initiatingUser.Id,
                AssignedDate = DateTime.Now
            };

            var nextActionHistoryResponse =
                await _issueHistoryWrapper.SaveNextActionHistory(request, initiatingUser);
            response.MergeInformation(nextActionHistoryResponse);
        }
        else
        {
            response.AddInfo<Notice>("No next action history to save.");
        }
    }

    private async Task SaveSubstatusHistoryIfNeeded(CreateIssue issueData, ServiceLayerResponse<int> response, IUserIds initiatingUser)
    {
        // Unlike next-action history, this is written for every saved issue. The request's
        // submitter and submitted date take priority over the initiating user and the current
        // time.
        var substatusHistoryRequest = new SubstatusHistory
        {
            IssueIid = response.Data,
            SubstatusIid = issueData.SubStatusIid,
            ModifiedById = issueData.SubmittedBy?.Id ?? initiatingUser.Id,
            ModifiedStartDate = issueData.SubmittedDate ?? DateTime.Now
        };
        
        var substatusHistoryResponse =
            await _issueHistoryWrapper.SaveSubstatusHistory(substatusHistoryRequest, initiatingUser);
        response.MergeInformation(substatusHistoryResponse);
    }
}
