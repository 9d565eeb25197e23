/*
 * Searches and fetches issues for a user, then enriches and trims each result set before returning
 * it. Both public methods load the user's visibility settings and pass them to the repository
 * search together with the filter. Matched issues then go through three steps in order: assets are
 * attached (in Search only when requested), open time is computed from submitted, closed and pause
 * data, and fields hidden by the issue's form are removed using the user's permissions. Failures
 * are logged and returned as translated Error entries, and an empty result is reported as
 * NotFound.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.TimeOpen;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Substatuses.Interfaces;
using ISubstatusRulesRepository = Obverel.Domain.DataAccess.Repository.Substatuses.Interfaces.ISubstatusRulesRepository;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Substatuses;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Search;

public class IssueSearchInteractor(
    ILogger<IssueSearchInteractor> logger,
    IIssueRepository issueRepository,
    IIssueVisibility issueVisibility,
    ICustomScreenRepository customScreenRepository,
    IIssueFormFieldFilterInteractor issueFormFieldFilterInteractor,
    IIssueAssetRepository issueAssetRepository,
    IClaimsAuthorizer claimsAuthorizer,
    ISubstatusRulesRepository substatusRulesRepository,
    IWorkingHoursInteractor workingHoursInteractor,
    ILabelTranslator labelTranslator,
    IApplicationParameterInteractor applicationParameterInteractor,
    IValidator<AdvancedIssueRootFilter> advancedIssueRootFilterValidator
) : IIssueSearchInteractor
{
    /// <summary>
    /// Used as the page size so that a single page holds every asset related to an issue.
    /// </summary>
    private const int _pageSizeForIssueAssetSearch = int.MaxValue;

    private readonly IIssueRepository _issueRepository = issueRepository;
    private readonly IIssueAssetRepository _issueAssetRepository = issueAssetRepository;
    private readonly ILogger<IssueSearchInteractor> _logger = logger;
    private readonly IIssueVisibility _issueVisibility = issueVisibility;
    private readonly ICustomScreenRepository _customScreenRepository = customScreenRepository;
    private readonly IIssueFormFieldFilterInteractor _issueFormFieldFilterInteractor = issueFormFieldFilterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
    private readonly ISubstatusRulesRepository _substatusRulesRepository = substatusRulesRepository;
    private readonly IWorkingHoursInteractor _workingHoursInteractor = workingHoursInteractor;
    private readonly ILabelTranslator _labelTranslator = labelTranslator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor = applicationParameterInteractor;
    private IValidator<AdvancedIssueRootFilter> _advancedIssueRootFilterValidator = advancedIssueRootFilterValidator;

    public async Task<ServiceLayerResponse<ViewIssue>> GetIssue(int issueNumber, IUserIds initiatingUser)
    {
        try
        {
            AdvancedIssueRootFilter filter = new AdvancedIssueRootFilter
            {
                Filter = new AdvancedIssueFilter
                {
                    IssueNumber = issueNumber
                }
            };

            IssueVisibilitySettings issueVisibility = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);
            var issueResult = await _issueRepository.Search(filter, issueVisibility);


            // Null or empty results both count as not found and return a NotFound entry with an
            // empty message.
            if (issueResult != null && issueResult.Items.Count > 0)
            {
                // Unlike Search, which checks the filter's IncludeAssets flag, this path always
                // tries to attach assets.
                var issuesWithAssets = await RetrieveAndApplyAssets(issueResult.Items, initiatingUser);
                var issuesWithWorkingHours = await IncludeWorkingHours(issuesWithAssets, issueVisibility.FeatureVisibility.SystemTimezoneName);

                var issuesWithoutHiddenFields = await RemoveHiddenFields(issuesWithWorkingHours, issueVisibility.UserDetails.Permissions);

                // The filter matches a single issue number, so only the first remaining issue is
                // returned.
                var issue = issuesWithoutHiddenFields.FirstOrDefault();
                return new ServiceLayerResponse<ViewIssue>(issue);
            }
            else
            {
                return new ServiceLayerResponse<ViewIssue>()
                    .AddInfo<NotFound>(string.Empty);
            }
        }
        catch (Exception ex)
        {
            // Translations are set up before TranslateLabels is called. The doubled braces in the
            // interpolated string produce a literal {custom.issue.label} placeholder for the
            // translator to replace.
            await _labelTranslator.SetupTranslations();

            LogAdapter.Error(_logger, _labelTranslator
                .TranslateLabels($"An error occurred while trying to retrieve {{custom.issue.label}} {issueNumber}."), ex);

            return new ServiceLayerResponse<ViewIssue>()
                .AddInfo<Error>(_labelTranslator.TranslateLabels("A problem occurred while trying to retrieve the {custom.issue.label}."));
        }
    }

    public async Task<PagedServiceLayerResponse<ViewIssue>> Search(AdvancedIssueRootFilter filter, IUserIds initiatingUser)
    {
        PagedServiceLayerResponse<ViewIssue> response = new PagedServiceLayerResponse<ViewIssue>();

        try
        {
            // Default paging is applied from the PageListSize application parameter before
            // validation, so the validator checks the filled-in paging values.
            filter.SetDefaultPagingIfNeeded(
                _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize")
            );

            await response.AddValidationAsync(_advancedIssueRootFilterValidator, filter);
            // A filter that fails validation returns right away with the validation entries and
            // never reaches the repository.
            if (!response.IsSuccess)
            {
                return response;
            }

            IssueVisibilitySettings issueVisibility = await _issueVisibility.GetAllowedIssueRequirements(initiatingUser.Id);
            var searchResults = await _issueRepository.Search(filter, issueVisibility);

            if (searchResults != null && searchResults.Items.Count > 0)
            {
                IList<ViewIssue> issuesToReturn = searchResults.Items;

                if (filter.Properties.IncludeAssets)
                {
                    issuesToReturn = await RetrieveAndApplyAssets(issuesToReturn, initiatingUser);
                }

                var issuesWithWorkingHours = await IncludeWorkingHours(issuesToReturn, issueVisibility.FeatureVisibility.SystemTimezoneName);

                var issuesWithoutHiddenFields = await RemoveHiddenFields(issuesWithWorkingHours, issueVisibility.UserDetails.Permissions);

                // The paging information uses the repository's total item count, not the size of
                // the returned page.
                return response
                    .SetData(issuesWithoutHiddenFields)
                    .AddPagingInformation(searchResults.TotalItems, filter);
            }
            else
            {
                return response.AddInfo<NotFound>(string.Empty);
            }
        }
        catch (Exception e)
        {
            await _labelTranslator.SetupTranslations();

            string errorMessage = _labelTranslator
                .TranslateLabels($"A problem occurred while searching for {{custom.issue.label.plural}}");

            LogAdapter.Error(
                _logger,
                errorMessage,
                e);

            response.AddInfo<Error>(
                errorMessage);
        }

        // Only the catch path reaches this line, since every branch of the try returns.
        return response;

    }

    private async Task<IList<ViewIssue>> IncludeWorkingHours(IList<ViewIssue> issues, string systemTimezone)
    {
        // The interactor is initialised with the system timezone before any GetElapsedHours call
        // below.
        await _workingHoursInteractor.Init(systemTimezone);

        // Pause rules for all issues are fetched in one call by Iid and then filtered per issue
        // inside the projection.
        IEnumerable<SubstatusPauseRule> pauses = await _substatusRulesRepository.GetPauseRulesForIssues(issues.Select(i => i.Iid));

        return issues.Select(issue =>
        {
            // An issue without a submitted date keeps its time-open properties unchanged.
            if (!issue.SubmittedDate.HasValue)
            {
                return issue;
            }

            // Rebuilding from Ticks keeps the same clock value and only marks the kind as Local.
            // No timezone conversion happens here.
            DateTime? closedDate = issue.ClosedDate.HasValue
                ? new DateTime(issue.ClosedDate.Value.Ticks, DateTimeKind.Local)
                : null;

            IssueTimeOpen timeOpen = _workingHoursInteractor.GetElapsedHours(
                new DateTime(issue.SubmittedDate.Value.Ticks, DateTimeKind.Local),
                closedDate,
                pauses.Where(p => p.IssueNbr == issue.Iid && p.ShouldPause));

            issue.TotalTimeOpen = timeOpen.TotalOpen;
            issue.AdjustedTimeOpen = timeOpen.AdjustedOpen;

            return issue;
        }).ToList();
    }

    private async Task<IEnumerable<ViewIssue>> RemoveHiddenFields(IList<ViewIssue> issues, ApplicationUserPermissions userPermissions)
    {
        // The default form is passed on with the matching forms, so issues that have no form, or
        // form Id 0, can still be filtered.
        ViewIssueForm defaultForm = await _customScreenRepository.GetDefault();

        var issueFormList = await _customScreenRepository.Search(new AdvancedIssueFormRootFilter
        {
            Filter = new AdvancedIssueFormFilter
            {
                Id = new IntFilter
                {
                    Values = issues.Where(i => i.IssueForm != null && i.IssueForm.Id != 0).Select(i => i.IssueForm.Id).ToList(),
                    Type = IntMatchType.ExactMatch
                }
            }
        });

        return _issueFormFieldFilterInteractor.RemoveHiddenFields(issues, issueFormList.Items, defaultForm, userPermissions.Permissions);
    }

    private async Task<IList<ViewIssue>> RetrieveAndApplyAssets(IList<ViewIssue> issues, IUserIds initiatingUser)
    {
        // Without the InformationAssetViewAll claim, the issues are returned as they are and
        // Assets is not set.
        if (await _claimsAuthorizer.Authorize(AuthorizationClaim.InformationAssetViewAll, initiatingUser))
        {
            foreach (ViewIssue issue in issues)
            {
                // One repository search is run per issue, one after another, with an empty asset
                // filter and a single oversized page.
                var relatedAssets = await _issueAssetRepository.Search(new AdvancedAssetRootFilter { PageNumber = 1, PageSize = _pageSizeForIssueAssetSearch, Filter = new AssetFilter() }, issue.IssueNumber);
                issue.Assets =
                    relatedAssets.Items.Select(a => new ReferencedEntityIntId(a.Name, a.Id, a.Iid)).ToList();
            }
        }

        return issues;
    }
}
