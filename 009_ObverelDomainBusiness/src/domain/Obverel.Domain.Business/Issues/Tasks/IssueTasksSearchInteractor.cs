/*
 * Returns a page of tasks belonging to one issue for a user. Search checks, in order, that the
 * IssueTasksEnabled parameter is on (default false), that the user holds ReadIssueTasks, and that
 * the user can access the issue. It then wraps the caller's filter so that results are limited to
 * that issue. It applies default paging, validates the caller's inner filter and queries the
 * repository. Failures are reported as Conflict, Unauthorized, NotFound, validation messages or a
 * translated Error on the returned PagedServiceLayerResponse.
 */
#nullable enable

using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Tasks.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Translation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Tasks;

public class IssueTasksSearchInteractor : IIssueTasksSearchInteractor
{
    private readonly ILogger<IssueTasksSearchInteractor> _logger;
    private readonly IValidator<IssueTaskFilter> _issueTasksFilterValidator;
    private readonly IIssueTasksRepository _issueTasksRepository;
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly ILabelTranslator _labelTranslator;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IClaimsAuthorizer _claimsAuthorizer;

    public IssueTasksSearchInteractor(ILogger<IssueTasksSearchInteractor> logger,
        IValidator<IssueTaskFilter> issueTasksFilterValidator,
        IIssueTasksRepository issueTasksRepository,
        IApplicationParameterInteractor parameterInteractor,
        ILabelTranslator labelTranslator,
        IEntityClaimsAuthorizer entityClaimsAuthorizer,
        IClaimsAuthorizer claimsAuthorizer)
    {
        _logger = logger;
        _issueTasksFilterValidator = issueTasksFilterValidator;
        _issueTasksRepository = issueTasksRepository;
        _parameterInteractor = parameterInteractor;
        _labelTranslator = labelTranslator;
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _claimsAuthorizer = claimsAuthorizer;
    }


    /// <summary>
    /// An empty or null result page is reported as NotFound, not as a successful empty page.
    /// </summary>
    public async Task<PagedServiceLayerResponse<ViewIssueTask>> Search(int issueIid, IssueTaskRootFilter filter,
        IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewIssueTask>();

        try
        {
            // The default of false means a missing parameter disables tasks and the search returns
            // Conflict.
            var tasksEnabled = _parameterInteractor.GetApplicationParameterValueOrDefaultAsBoolean(
                Globals.ApplicationParameter.IssueTasksEnabled, false, false);
            if (!tasksEnabled)
            {
                return response.AddInfo<Conflict>("Tasks are not enabled.");
            }

            var userIsAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.ReadIssueTasks, initiatingUser);
            if (!userIsAuthorized)
            {
                return response.AddInfo<Unauthorized>("User is not authorized to view tasks.");
            }

            // A refusal yields NotFound with no message, so an inaccessible issue looks the same
            // as a missing one.
            var entityIsAuthorized = await _entityClaimsAuthorizer.Authorize(
                EntityType.Issue,
                EntityClaim.None,
                issueIid.ToString(),
                initiatingUser);
            if (!entityIsAuthorized)
            {
                return response.AddInfo<NotFound>();
            }

            var updatedFilter = AddIssueIidToFilter(issueIid, filter);

            // The paging default comes from IssueMaxRecordsToReturn, which falls back to 0 when
            // the parameter is not set.
            updatedFilter.SetDefaultPagingIfNeeded(
                _parameterInteractor
                    .GetApplicationParameterValueOrDefaultAsInt32(
                        Globals.ApplicationParameter.IssueMaxRecordsToReturn,
                        0,
                        false)
            );

            // Validation runs on the caller's original inner filter, not on the wrapper built
            // above, so the added IssueNumber condition is never validated.
            await response.AddValidationAsync(_issueTasksFilterValidator, filter.Filter);
            if (!response.IsSuccess)
            {
                return response;
            }

            var results = await _issueTasksRepository.Search(updatedFilter);
            if (results is not null && results.Items.Count > 0)
            {
                // The paging information combines the repository's TotalItems with the page
                // settings of the wrapped filter.
                return response.SetData(results.Items).AddPagingInformation(results.TotalItems, updatedFilter);
            }

            return response.AddInfo<NotFound>();
        }
        catch (Exception exception)
        {
            // The message is built with doubled braces, so issue 42 gives "A problem occurred
            // while searching for Tasks on {custom.issue.label} #42" before TranslateLabels
            // replaces the placeholder.
            await _labelTranslator.SetupTranslations();
            var message = _labelTranslator.TranslateLabels($"A problem occurred while searching for Tasks on {{custom.issue.label}} #{issueIid}");
            LogAdapter.Error(_logger, message, exception);
            response.AddInfo<Error>(message);
        }

        return response;
    }

    /// <summary>
    /// Builds a new root filter and leaves the caller's object unchanged. Paging, ReturnAll and
    /// sorts are copied, and the caller's filter becomes the only nested filter, joined by AND with
    /// IssueNumber = issueIid. For example, a caller filter on Iid 5 for issue 42 becomes
    /// IssueNumber 42 AND (Iid 5).
    /// </summary>
    private static IssueTaskRootFilter AddIssueIidToFilter(int issueIid, IssueTaskRootFilter filter)
    {
        return new IssueTaskRootFilter
        {
            PageNumber = filter.PageNumber,
            PageSize = filter.PageSize,
            ReturnAll = filter.ReturnAll,
            Sorts = filter.Sorts,
            Filter = new IssueTaskFilter()
            {
                NestedFilters = [filter.Filter],
                QueryOperator = LogicalOperator.And,
                NegateAll = false,
                IssueNumber = issueIid
            }
        };

    }
}
