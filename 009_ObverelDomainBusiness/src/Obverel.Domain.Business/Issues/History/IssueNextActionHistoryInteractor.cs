/*
 * Serves issue next-action history. Search checks the NextActionHistoryView claim, validates the
 * inner filter, applies the "PageListSize" paging default and returns one repository page with its
 * total count. SaveNextActionHistory hands a new record and the caller's id to the repository and
 * returns the repository's integer result as data. Both methods log any exception and return an
 * Error response rather than throwing.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using IssueNextActionHistory = Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.Domain.Business.Issues.History;

public class IssueNextActionHistoryInteractor : IIssueNextActionHistoryInteractor
{
    private readonly ILogger<IssueNextActionHistoryInteractor> _logger;
    private readonly IIssueNextActionHistoryRepository _issueNextActionHistoryRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    /// <summary>
    /// Applied only to the inner Filter of the root filter, not to its paging values.
    /// </summary>
    private readonly IValidator<IssueNextActionHistory.IssueNextActionHistoryFilter> _nextActionHistoryFilterValidator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public IssueNextActionHistoryInteractor(
        ILogger<IssueNextActionHistoryInteractor> logger,
        IIssueNextActionHistoryRepository issueNextActionHistoryRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<IssueNextActionHistory.IssueNextActionHistoryFilter> nextActionHistoryFilterValidator,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _issueNextActionHistoryRepository = issueNextActionHistoryRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _nextActionHistoryFilterValidator = nextActionHistoryFilterValidator;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    public async Task<PagedServiceLayerResponse<IssueNextActionHistory.ViewNextActionHistory>> Search(
        IssueNextActionHistory.IssueNextActionHistoryRootFilter filter,
        IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<IssueNextActionHistory.ViewNextActionHistory>();
        try
        {
            // Authorization comes first, so an unauthorized caller gets only this message and no
            // validation or search runs.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.NextActionHistoryView, initiatingUser))
            {
                return response.AddInfo<Error>("User is not authorized to view issue nextAction history");
            }

            // Any validation failure turns IsSuccess false, so the search is skipped and the
            // response carrying those messages is returned at the end.
            await response.AddValidationAsync(_nextActionHistoryFilterValidator, filter.Filter);

            if (response.IsSuccess)
            {
                // Paging must be on the filter before the repository call, because the query and
                // AddPagingInformation both read it from there.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
                var paged = await _issueNextActionHistoryRepository.Search(filter);
                // The total count from the repository, not the count of returned items, feeds the
                // paging information.
                return response.SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error searching issue nextAction history");
            return response.AddInfo<Error>("Error searching issue nextAction history");
        }

        return response;
    }

    public async Task<ServiceLayerResponse> SaveNextActionHistory(
        IssueNextActionHistory.CreateNextActionHistory history,
        IUserIds initiatingUser)
    {
        // The int-typed response holds the repository's result as data while the method returns it
        // as the base ServiceLayerResponse.
        var response = new ServiceLayerResponse<int>();
        try
        {
            // initiatingUser.Id is read inside the try, so a null user is logged and returned as
            // the error response rather than thrown to the caller.
            var result = await _issueNextActionHistoryRepository.SaveNextActionHistory(history, initiatingUser.Id);
            return response.SetData(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error saving Next Action history");
            return response.AddInfo<Error>("Error saving Next Action history");
        }
    }
}
