/*
 * Serves issue assignment history. Search checks the caller's view claim, validates the inner
 * filter, fills in default paging from the "PageListSize" application parameter and returns one
 * page from the repository with its total count. SaveAssignmentHistory passes a new record and the
 * caller's id straight to the repository. Both methods catch any exception, log it and return a
 * response carrying an Error entry instead of throwing.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using IssueAssignmentHistory = Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.Domain.Business.Issues.History;

public class IssueAssignmentHistoryInteractor : IIssueAssignmentHistoryInteractor
{
    private readonly ILogger<IssueAssignmentHistoryInteractor> _logger;
    private readonly IIssueAssignmentHistoryRepository _issueAssignmentHistoryRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    /// <summary>
    /// Used only on the inner Filter of the root filter given to Search, not on its paging values.
    /// </summary>
    private readonly IValidator<IssueAssignmentHistory.IssueAssignmentHistoryFilter> _assignmentHistoryFilterValidator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public IssueAssignmentHistoryInteractor(
        ILogger<IssueAssignmentHistoryInteractor> logger,
        IIssueAssignmentHistoryRepository issueAssignmentHistoryRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<IssueAssignmentHistory.IssueAssignmentHistoryFilter> assignmentHistoryFilterValidator,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _issueAssignmentHistoryRepository = issueAssignmentHistoryRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _assignmentHistoryFilterValidator = assignmentHistoryFilterValidator;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    public async Task<PagedServiceLayerResponse<IssueAssignmentHistory.ViewAssignmentHistory>> Search(
        IssueAssignmentHistory.IssueAssignmentHistoryRootFilter filter,
        IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<IssueAssignmentHistory.ViewAssignmentHistory>();
        try
        {
            // Authorization runs before validation, so an unauthorized caller gets only the
            // authorization message, and the filter is neither validated nor searched.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueAssignmentHistoryView, initiatingUser))
            {
                return response.AddInfo<Error>("User is not authorized to view issue assignment history");
            }

            // Validation failures are added to the response as info. When any exist, IsSuccess is
            // false, the search is skipped and the response falls through to the final return
            // carrying those messages.
            await response.AddValidationAsync(_assignmentHistoryFilterValidator, filter.Filter);

            if (response.IsSuccess)
            {
                // Paging is settled on the filter before the repository call, so the query and
                // AddPagingInformation below work from the same page size, with the parameter
                // value passed in as the default.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
                var paged = await _issueAssignmentHistoryRepository.Search(filter);
                // The total count comes from the repository rather than from the returned items,
                // so the caller can work out page counts beyond the current page.
                return response.SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.Message);
            return response.AddInfo<Error>("Error searching issue assignment history");
        }

        return response;
    }

    public async Task<ServiceLayerResponse> SaveAssignmentHistory(
        IssueAssignmentHistory.CreateAssignmentHistory history,
        IUserIds initiatingUser)
    {
        // Created as the int-typed response so the repository's integer result can be set as data,
        // though the signature exposes only the base type.
        var response = new ServiceLayerResponse<int>();
        try
        {
            // initiatingUser.Id is read inside the try, so a null user ends as the logged error
            // response instead of an exception reaching the caller.
            var result = await _issueAssignmentHistoryRepository.SaveAssignmentHistory(history, initiatingUser.Id);
            return response.SetData(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error saving assignment history");
            return response.AddInfo<Error>("Error saving assignment history");
        }
    }
}
