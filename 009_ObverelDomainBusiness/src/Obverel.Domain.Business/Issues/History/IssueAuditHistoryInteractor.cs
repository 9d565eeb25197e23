/*
 * Serves paged issue audit history searches. Search first reads the EnableIssueChangeAudit flag
 * from the cached parameters repository. It then checks the caller's view claim, validates the
 * inner filter, applies the "PageListSize" paging default and returns one repository page with its
 * total count. Any exception is logged and returned as an Error response.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Licensing.Interfaces;

namespace Obverel.Domain.Business.Issues.History;

public class IssueAuditHistoryInteractor : IIssueAuditHistoryInteractor
{
    private readonly ILogger<IssueAuditHistoryInteractor> _logger;
    private readonly IIssueAuditHistoryRepository _issueAuditHistoryRepository;
    /// <summary>
    /// Used here only to read the audit-enabled flag. The page size comes from
    /// _applicationParameterInteractor instead.
    /// </summary>
    private readonly ICachedParametersRepository _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<AdvancedAuditHistoryFilter> _auditHistoryFilterValidator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;

    public IssueAuditHistoryInteractor(
        ILogger<IssueAuditHistoryInteractor> logger, 
        IIssueAuditHistoryRepository issueAuditHistoryRepository, 
        ICachedParametersRepository parameterInteractor, 
        IClaimsAuthorizer claimsAuthorizer, 
        IValidator<AdvancedAuditHistoryFilter> auditHistoryFilterValidator,
        IApplicationParameterInteractor applicationParameterInteractor)
    {
        _logger = logger;
        _issueAuditHistoryRepository = issueAuditHistoryRepository;
        _parameterInteractor = parameterInteractor;
        _claimsAuthorizer = claimsAuthorizer;
        _auditHistoryFilterValidator = auditHistoryFilterValidator;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    public async Task<PagedServiceLayerResponse<ViewAuditHistory>> Search(AdvancedAuditHistoryRootFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewAuditHistory>();
        try
        {
            // The flag defaults to false, so searches are refused whenever the parameter is unset.
            var auditingEnabled = await _parameterInteractor.GetParameterValueAsBool(Globals.ApplicationParameter.EnableIssueChangeAudit, false);
            if (!auditingEnabled)
            {
                // Disabled auditing is reported as a Conflict rather than an Error. It is checked
                // before authorization, so any caller learns that auditing is off.
                return response.AddInfo<Conflict>("Auditing is not enabled");
            }

            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueAuditHistoryView, initiatingUser))
            {
                return response.AddInfo<Error>("User is not authorized to view issue audit history");
            }

            // Validation errors leave IsSuccess false, which skips the search and falls through to
            // the final return carrying those messages.
            await response.AddValidationAsync(_auditHistoryFilterValidator, filter.Filter);

            if (response.IsSuccess)
            {
                // Paging is settled on the filter before the query, so the repository and
                // AddPagingInformation use the same page size, with the parameter value as the
                // default.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
                var paged = await _issueAuditHistoryRepository.Search(filter);
                // The total count comes from the repository, not from the items on this page, so
                // callers can compute the number of pages.
                return response.SetData(paged.Items).AddPagingInformation(paged.TotalItems, filter);
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error searching issue audit history");
            return response.AddInfo<Error>("Error searching issue audit history");
        }

        return response;
    }
}
