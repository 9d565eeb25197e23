/*
 * Checks the initiating user's close claim, cleans and checks the issue numbers, confirms that
 * every duplicate exists and is visible to the user, then closes the duplicates, links them to the
 * parent and writes the notes, in that order. The cleaned duplicate list is written back into the
 * request, so both later interactors work from it. The issues found by the visibility search are
 * handed to the note writer, keyed by number. Any exception is logged and returned as a Failure
 * response instead of being thrown.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Close;

/// <summary>
/// Closes issues as duplicates of a parent issue: closes them, links them to the parent's associated-issue field
/// and writes a note on the parent and on each duplicate.
/// </summary>
public class CloseDuplicateIssuesOrchestrator : ICloseDuplicateIssuesOrchestrator
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IIssueRepository _issueRepository;
    private readonly IIssueVisibility _issueVisibility;
    private readonly ICloseDuplicateIssuesInteractor _closeDuplicateIssuesInteractor;
    private readonly IAddDuplicateIssueNotesInteractor _addDuplicateIssueNotesInteractor;
    private readonly ILogger<CloseDuplicateIssuesOrchestrator> _logger;

    public CloseDuplicateIssuesOrchestrator(
        IClaimsAuthorizer claimsAuthorizer,
        IIssueRepository issueRepository,
        IIssueVisibility issueVisibility,
        ICloseDuplicateIssuesInteractor closeDuplicateIssuesInteractor,
        IAddDuplicateIssueNotesInteractor addDuplicateIssueNotesInteractor,
        ILogger<CloseDuplicateIssuesOrchestrator> logger)
    {
        _claimsAuthorizer = claimsAuthorizer;
        _issueRepository = issueRepository;
        _issueVisibility = issueVisibility;
        _closeDuplicateIssuesInteractor = closeDuplicateIssuesInteractor;
        _addDuplicateIssueNotesInteractor = addDuplicateIssueNotesInteractor;
        _logger = logger;
    }

    public async Task<ServiceLayerResponse> CloseDuplicateIssue(CloseDuplicateIssues data, IUserIds initiatingUser)
    {
        try
        {
            // The claim is checked before any input is read, so an unauthorized caller gets the
            // same answer whatever numbers it sends.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Issue_Close, initiatingUser))
                return new ServiceLayerResponse().AddInfo<Unauthorized>("User is not authorized to close issues.");

            // Repeats and the parent itself are dropped, and a null list becomes empty. For
            // example, parent 10 with duplicates [12, 12, 10, 15] leaves [12, 15]. Parent 10 with
            // only [10] leaves nothing, so the request is refused as a validation error.
            var duplicates = data.DuplicateIssueNumbers?.Distinct().Where(n => n != data.ParentIssueNumber).ToList() ?? [];
            if (data.ParentIssueNumber <= 0 || duplicates.Count == 0)
                return new ServiceLayerResponse().AddInfo<ValidationError>("A parent issue and at least one other duplicate issue are required.");

            // The parent is checked here together with the duplicates; the search below looks only
            // at the duplicates.
            if (!await _issueRepository.DoAllExist(duplicates.Append(data.ParentIssueNumber).ToList()))
                return new ServiceLayerResponse().AddInfo<NotFound>("One or more of the issues do not exist.");

            data.DuplicateIssueNumbers = duplicates;

            // The search uses the user's visibility rules. A duplicate the user cannot see is
            // missing from the results and gets the same NotFound message as one that does not
            // exist.
            var visibility = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);
            var issues = await _issueRepository.Search(
                new AdvancedIssueRootFilter
                {
                    ReturnAll = true,
                    PageNumber = 1,
                    Filter = new AdvancedIssueFilter { IssueNumber = new IntFilter { Type = IntMatchType.MatchAny, Values = duplicates } }
                },
                visibility);
            var issuesByNumber = issues.Items.ToDictionary(i => i.IssueNumber);
            if (!duplicates.All(issuesByNumber.ContainsKey))
                return new ServiceLayerResponse().AddInfo<NotFound>("One or more of the issues do not exist.");

            // Closing comes first; if it fails, no link or note is written.
            var response = await _closeDuplicateIssuesInteractor.UpdateIssueStatus(duplicates, initiatingUser);
            if (!response.IsSuccess) return response;

            // Link and note results are merged into the close response; nothing here reverses the
            // status update when they report problems.
            response.MergeInformation(await _closeDuplicateIssuesInteractor.AddDuplicateIssuesToAssociatedIssueUDF(data));
            response.MergeInformation(await _addDuplicateIssueNotesInteractor.AddDuplicateNotes(data, issuesByNumber, initiatingUser));
            return response;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error occurred while closing duplicate issues");
            return new ServiceLayerResponse().AddInfo<Failure>("A problem occurred while closing the duplicate issues.");
        }
    }
}
