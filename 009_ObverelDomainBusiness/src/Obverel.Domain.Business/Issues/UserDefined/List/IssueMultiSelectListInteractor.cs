/*
 * Serves the multi-select user-defined list fields on issues: the items already chosen on one
 * issue, a paged search of a field's items by display text, and details for a given set of item
 * ids. Each public method checks view rights through the entity claims authorizer before it
 * queries a repository, and returns an Unauthorized info response as soon as a check fails. Paged
 * search first runs the injected validator and queries only if the response is still successful.
 * Any exception is logged and turned into a Failure info on the same response object, so callers
 * always get a response back instead of an exception.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.List;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Obverel.Domain.Models.UserDefinedFields;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business.Issues.UserDefined.List
{
    public class IssueMultiSelectListInteractor : IIssueMultiSelectListInteractor
    {
        /// <summary>
        /// Each dependency comes in through the constructor and is only read afterwards; this class
        /// itself keeps no state between calls.
        /// </summary>
        private readonly IIssueMultiSelectListRepository _issueMultiSelectListRepository;
        private readonly IUdfListItemsRepository _udfListItemsRepository;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly IValidator<GetFilteredListItemsInput> _getFilteredListItemsValidator;
        private readonly ILabelTranslator _labelTranslator;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly ILogger<IssueMultiSelectListInteractor> _logger;

        public IssueMultiSelectListInteractor(IIssueMultiSelectListRepository issueMultiSelectListRepository,
            IUdfListItemsRepository udfListItemsRepository,
            IEntityClaimsAuthorizer entityClaimsAuthorizer,
            IValidator<GetFilteredListItemsInput> getFilteredListItemsValidator,
            ILabelTranslator labelTranslator,
            IApplicationParameterInteractor applicationParameterInteractor,
            ILogger<IssueMultiSelectListInteractor> logger)
        {
            _issueMultiSelectListRepository = issueMultiSelectListRepository;
            _udfListItemsRepository = udfListItemsRepository;
            _entityClaimsAuthorizer = entityClaimsAuthorizer;
            _getFilteredListItemsValidator = getFilteredListItemsValidator;
            _labelTranslator = labelTranslator;
            _logger = logger;
            _applicationParameterInteractor = applicationParameterInteractor;
        }

        public async Task<ServiceLayerResponse<IEnumerable<ExistingListItem>>> GetSelectedListItems(int issueNumber, int udFieldsId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<ExistingListItem>>();

            try
            {
                // Translations are set up before the checks because the issue-denied message below
                // translates the issue label, which needs them ready.
                await _labelTranslator.SetupTranslations();

                // Both checks must pass: first view rights on the issue, then on the field, so a
                // user who can see the issue but not the field still gets Unauthorized.
                if (!await this.CanUserViewIssue(issueNumber, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>(
                        $"User is not authorized to view this {_labelTranslator.TranslateLabels("{custom.label.issue}").ToLower()}.");
                }

                if (!await this.CanUserViewField(udFieldsId, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>(
                        $"User is not authorized to view this user-defined field.");
                }

                var listItems =
                    await _issueMultiSelectListRepository.GetSelectedListItems(udFieldsId, issueNumber);

                return response.SetData(listItems);
            }
            catch (Exception ex)
            {
                // The exception goes to the log only; the caller sees a general Failure message
                // with no exception details.
                _logger.Error(
                    $"A problem occurred while retrieving selected user-defined multi-select list items.", ex);
                response.AddInfo<Failure>(
                    $"A problem occurred while retrieving selected user-defined multi-select list items.");
            }

            return response;
        }

        public async Task<PagedServiceLayerResponse<ExistingListItem>> GetFilteredListItems(
            GetFilteredListItemsInput inputData, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<ExistingListItem>();

            try
            {
                // Validation results are recorded on the response itself, so when the input fails
                // validation the whole block below is skipped and the method returns the response
                // carrying those messages.
                await response.AddValidationAsync(_getFilteredListItemsValidator, inputData);

                if (response.IsSuccess)
                {
                    // Only the field is checked here, not an issue, since the search is over the
                    // field's list items rather than one issue's selection.
                    if (!await this.CanUserViewField(inputData.FieldId, initiatingUser))
                    {
                        return response.AddInfo<Unauthorized>(
                            $"User is not authorized to view this user-defined field.");
                    }

                    // The filter matches items of exactly this field whose display name contains
                    // the search text, and sorts by hierarchy first and display name second.
                    var listItemsFilter = new ListItemFilter()
                    {
                        FieldId = new IntFilter()
                        {
                            Type = IntMatchType.Equal,
                            Values = new List<int>() { inputData.FieldId }
                        },
                        DisplayName = new StringFilter()
                        {
                            Type = StringMatchType.Contains,
                            Values = new List<string>() { inputData.SearchText }
                        },
                        PageNumber = inputData.PageNumber,
                        PageSize = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
                            Globals.ApplicationParameter
                                .IssueDetailListSearchMaximumResults, 0),
                        Sorts = new List<Sort<ListItemSortOption>>()
                        {
                            new Sort<ListItemSortOption>(ListItemSortOption.Hierarchy, SortDirection.Ascending),
                            new Sort<ListItemSortOption>(ListItemSortOption.DisplayName, SortDirection.Ascending),
                        }
                    };

                    // A missing ShouldIgnoreActiveStatus is treated as false; the entity id is
                    // passed on unchanged alongside the filter.
                    var listItems = await this._issueMultiSelectListRepository.GetFilteredListItems(listItemsFilter,
                        inputData?.ShouldIgnoreActiveStatus ?? false,
                        inputData.EntityId);


                    // Paging details are built from the repository's total count and the same
                    // filter, so page number and size match the query that was run.
                    return response.SetData(listItems)
                        .AddPagingInformation(listItems.TotalItems, listItemsFilter);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"A problem occurred while retrieving user-defined multi-select list items.", ex);
                response.AddInfo<Failure>($"A problem occurred while retrieving user-defined multi-select list items.");
            }

            return response;
        }
        /// <summary>
        /// Only field view rights are checked here; there is no issue number, so no issue-level
        /// check applies.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ViewUdfListItem>>> GetSelectedItemInfo(int udFieldsId, IEnumerable<int> selectedItems, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<ViewUdfListItem>>();

            try
            {
                if (!await this.CanUserViewField(udFieldsId, initiatingUser))
                {
                    return response.AddInfo<Unauthorized>(
                        $"User is not authorized to view this user-defined field.");
                }

                // Items must match both a requested id and this field as parent, so ids from
                // another field are dropped: for selected ids 4 and 7 on field 12, an item 7
                // belonging to field 9 is not returned.
                var filter = new AdvancedUdfListItemRootFilter()
                {
                    Sorts = new List<Sort<Models.UserDefinedFields.Issue.ListItems.UdfListItemSortOption>>()
                        { new Sort<Models.UserDefinedFields.Issue.ListItems.UdfListItemSortOption>(Models.UserDefinedFields.Issue.ListItems.UdfListItemSortOption.Hierarchy, SortDirection.Ascending),
                        new Sort<Models.UserDefinedFields.Issue.ListItems.UdfListItemSortOption>(Models.UserDefinedFields.Issue.ListItems.UdfListItemSortOption.DisplayName, SortDirection.Ascending)
                        },
                    Filter = new UdfListItemFilter()
                    {
                        Iid = new IntFilter()
                        {
                            Type = IntMatchType.Equal,
                            Values = [..selectedItems]
                        },
                        ParentUserDefinedField = new ReferencedEntityIntIdFilter()
                        {
                            Iid = new IntFilter()
                            {
                                Type = IntMatchType.Equal,
                                Values = [udFieldsId]
                            }
                        }
                    }
                };

                var listItems =
                    await _udfListItemsRepository.Search(filter);
                
                // Only the Items of the search result are returned, and any paging data the
                // repository returns is dropped.
                return response.SetData(listItems.Items);
            }
            catch (Exception ex)
            {
                _logger.Error(
                    $"A problem occurred while retrieving selected user-defined multi-select list items.", ex);
                response.AddInfo<Failure>(
                    $"A problem occurred while retrieving selected user-defined multi-select list items.");
            }

            return response;
        }
        private async Task<bool> CanUserViewIssue(int issueNumber, IUserIds initiatingUser)
        {
            // The authorizer takes the entity id as text, so issue 42 is checked as "42".
            return await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.View,
                issueNumber.ToString(), initiatingUser);
        }

        private async Task<bool> CanUserViewField(int fieldId, IUserIds initiatingUser)
        {
            // Same check as for issues, but against the user-defined field entity type.
            return await _entityClaimsAuthorizer.Authorize(EntityType.Issue_UserDefinedField, EntityClaim.View,
                fieldId.ToString(), initiatingUser);
        }
    }
}
