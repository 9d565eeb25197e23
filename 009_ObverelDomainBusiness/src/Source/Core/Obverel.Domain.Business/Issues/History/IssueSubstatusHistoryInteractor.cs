/*
 * Serves reads and writes of issue substatus history through the repository, wrapping every
 * outcome in a service-layer response instead of throwing. Search checks the view claim, validates
 * the inner filter, fills in default paging from the PageListSize application parameter, then
 * returns the page of items with total-count paging data. SaveSubstatusHistory writes only when
 * the SubstatusesEnabled parameter is true. In both methods any exception is logged and turned
 * into an Error entry on the response.
 */
using System;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;
using M=Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.Domain.Business.Issues.History;

public class IssueSubstatusHistoryInteractor : IIssueSubstatusHistoryInteractor
{
    private readonly ILogger<IssueSubstatusHistoryInteractor> _logger;
    private readonly IIssueSubstatusHistoryRepository _issueSubstatusHistoryRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<M.IssueSubstatusHistoryFilter> _substatusHistoryFilterValidator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public IssueSubstatusHistoryInteractor(ILogger<IssueSubstatusHistoryInteractor> logger,
        IIssueSubstatusHistoryRepository issueSubstatusHistoryRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<M.IssueSubstatusHistoryFilter> substatusHistoryFilterValidator,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _issueSubstatusHistoryRepository = issueSubstatusHistoryRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _substatusHistoryFilterValidator = substatusHistoryFilterValidator;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    public async Task<PagedServiceLayerResponse<M.ViewSubstatusHistory>> Search(M.IssueSubstatusHistoryRootFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<M.ViewSubstatusHistory>();

        try
        {
            // Authorization runs before validation, so an unauthorized caller gets only the
            // authorization error and the filter is never checked.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewIssuestatus, initiatingUser))
            {
                return response.AddInfo<Error>("User is not authorized to view issue substatus history");
            }
            // Only the nested filter.Filter is validated; paging on the root filter is handled
            // separately by SetDefaultPagingIfNeeded below.
            await response.AddValidationAsync(_substatusHistoryFilterValidator, filter.Filter);

            // If validation leaves the response unsuccessful, the search is skipped and control
            // falls through to the final return, which hands back the response with whatever
            // validation recorded.
            if (response.IsSuccess)
            {
                // The configured PageListSize, read with a fallback of 0, supplies paging only
                // where the root filter needs a default; the same filter object then goes to the
                // repository and to AddPagingInformation.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
                    "PageListSize", 0, false));

                
                var result = await _issueSubstatusHistoryRepository.Search(filter);
                return response.SetData(result.Items).AddPagingInformation(result.TotalItems, filter);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, ex.Message);
            return response.AddInfo<Error>("Error searching issue substatus history");
        }

        return response;
    }


    public async Task<ServiceLayerResponse> SaveSubstatusHistory(M.SubstatusHistory history, IUserIds initiatingUserId)
    {
        var response = new ServiceLayerResponse();
        try
        {
            // Can't save substatus history if substatuses are not enabled
            if (!_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                    Globals.ApplicationParameter.SubstatusesEnabled, false, false))
            {
                return response.AddInfo<Notice>("Substatuses are disabled");
            }

            // Only the Id of the initiating user is passed on to the repository.
            await _issueSubstatusHistoryRepository.SaveSubstatusHistory(history, initiatingUserId.Id);
            return response.AddInfo<Success>("Substatus history saved successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, ex.Message);
            return response.AddInfo<Error>("There was a problem saving substatus History");
        }
    }
}
