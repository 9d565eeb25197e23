using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.List;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.UserDefined.List;

/// <summary>
/// Business layer interactor base class used by derived classes to manage standard ValueList type of user-defined (multi-select list) fields.
/// </summary>
public abstract class MultiSelectListInteractorBase<TRepositoryInterface> : IMultiSelectListInteractor
    where TRepositoryInterface : IMultiSelectListRepository
{
    private readonly IMultiSelectListRepository _multiSelectListRepository;
    private readonly IUdfListItemsRepository _udfListItemsRepository;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<GetFilteredListItemsInput> _getFilteredListItemsValidator;
    private readonly ILabelTranslator _labelTranslator;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ILogger<MultiSelectListInteractorBase<TRepositoryInterface>> _logger;

    protected abstract AuthorizationClaim RequiredClaim { get; }

    /// <summary>
    /// A derived class must implement this property
    /// and define the name of the entity that the implementing class is operating over. This information is used for constructed messages to the user and in the logs
    /// in the event of an error occurring.
    /// </summary>
    /// <remarks>
    /// This field should be singlular, lower-case name of the entity (eg for user-defined Issue fields: "issue")
    /// </remarks>
    protected abstract string NameOfEntity { get; }

    public MultiSelectListInteractorBase(
        IMultiSelectListRepository multiSelectListRepository,
        IUdfListItemsRepository  udfListItemsRepository,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<MultiSelectListItemFilter> filterValidator,
        IValidator<GetFilteredListItemsInput> getFilteredListItemsValidator,
        ILabelTranslator labelTranslator,
        IApplicationParameterInteractor applicationParameterInteractor,
        ILogger<MultiSelectListInteractorBase<TRepositoryInterface>> logger)
    {
        _multiSelectListRepository = multiSelectListRepository;
        _udfListItemsRepository = udfListItemsRepository;
        _claimsAuthorizer = claimsAuthorizer;
        _getFilteredListItemsValidator = getFilteredListItemsValidator;
        _labelTranslator = labelTranslator;
        _logger = logger;
        _applicationParameterInteractor = applicationParameterInteractor;
    }

    /// <summary>
    /// Used to get all the Selected list items for an entity (such as scheduled {custom.label.issue.plural})
    /// Note: Since its possible for someone to have deleted a list item after it has been added, this will only return items that still exist. 
    /// </summary>
    /// <param name="entityId">The Id of the entity to retrieve selected items for</param>
    /// <param name="udFieldsId">The ID of the user-defined field that the selection is for</param>
    /// <param name="initiatingUser">Contains the id of the user who is performing the operation</param>
    /// <returns>The list of the selected items</returns>
    public async Task<ServiceLayerResponse<IEnumerable<ExistingListItem>>> GetSelectedListItems(
        int entityId,
        int udFieldsId,
        Users.Interfaces.IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IEnumerable<ExistingListItem>>();

        await _labelTranslator.SetupTranslations();

        try
        {
            // check user permission
            if (!await IsUserAuthorized(initiatingUser))
                return response.AddInfo<Unauthorized>($"User is not authorized to edit {_labelTranslator.TranslateLabels(NameOfEntity).ToLower()}."); // No access

            var selectedItems = await _multiSelectListRepository.GetSelectedListItems(udFieldsId, entityId);

            return response.SetData(selectedItems);

        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while retrieving selected user-defined multi-select list items.", ex);
            response.AddInfo<Failure>("A problem occurred while retrieving selected user-defined multi-select list items.");
        }

        return response;
    }

    /// <summary>
    /// This will return a listing of the available items based off of the filter
    /// </summary>
    /// <param name="inputData">The input for the filtering</param>
    /// <param name="initiatingUser">Contains the id of the user performing request</param>
    /// <returns>A paginated list of items that the system contains</returns>
    public async Task<PagedServiceLayerResponse<ViewUdfListItem>> GetFilteredListItems(GetFilteredListItemsInput inputData,
        Users.Interfaces.IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewUdfListItem>();

        try
        {
            await _labelTranslator.SetupTranslations();

            await response.AddValidationAsync(_getFilteredListItemsValidator, inputData);

            // if validation successful, attempt to get the items
            if (response.IsSuccess)
            {
                // check user permission
                if (!await IsUserAuthorized(initiatingUser))
                    return response.AddInfo<Unauthorized>($"User is not authorized to edit {_labelTranslator.TranslateLabels(NameOfEntity).ToLower()}."); // No access

                var advancedFilter = new AdvancedUdfListItemRootFilter
                {
                    Sorts = new List<Sort<UdfListItemSortOption>>
                    {
                        new(UdfListItemSortOption.ParentField),
                        new(UdfListItemSortOption.Name)
                    },
                    PageNumber = inputData.PageNumber,
                    PageSize = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter.MaximumListItemsToDisplay, defaultValue: 0),
                    Filter = new UdfListItemFilter
                    {
                        ParentUserDefinedField = new ReferencedEntityIntIdFilter
                        {
                            Iid = new IntFilter
                            {
                                Type = IntMatchType.Equality,
                                Values = new List<int> { inputData.FieldId }
                            }
                        },
                        Name = new StringFilter
                        {
                            Type = StringMatchType.StartsWith,
                            Values = new List<string> { inputData.SearchText }
                        }
                    }
                };
                var items = await _udfListItemsRepository.Search(advancedFilter);
                return response
                    .SetData(items)
                    .AddPagingInformation(items.TotalItems, advancedFilter);
            }
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, $"A problem occurred while retrieving user-defined multi-select list items.", ex);
            response.AddInfo<Failure>("A problem occurred while retrieving user-defined multi-select list items.");
        }

        return response;
    }

    /// <summary>
    /// This will get the display information for selected user-defined issue list items
    /// </summary>
    /// <param name="udFieldsId">
    /// The ID of the user-defined fields collection that the selected list items are part of (there may be
    /// multiple udf lists) of different field entities.
    /// </param>
    /// <param name="selectedItems">
    /// A collection of selected items (ids of ListEntry instances, not 'ListId` of the containing UDFList).
    /// </param>
    /// <param name="initiatingUser">The id of the user performing the request</param>
    /// <returns>A collection of ViewUdfListItem representing the selected list item information</returns>
    public async Task<ServiceLayerResponse<IEnumerable<ViewUdfListItem>>> GetSelectedItemInfo(int udFieldsId, IEnumerable<int> selectedItems, Users.Interfaces.IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<IEnumerable<ViewUdfListItem>>();
        try
        {
            await _labelTranslator.SetupTranslations();

            // check user permission
            if (!await IsUserAuthorized(initiatingUser))
                return response.AddInfo<Unauthorized>($"User is not authorized to edit {_labelTranslator.TranslateLabels(NameOfEntity).ToLower()}."); // No access

            var advancedFilter = new AdvancedUdfListItemRootFilter
            {
                Sorts = new List<Sort<UdfListItemSortOption>>
                {
                    new(UdfListItemSortOption.ParentField),
                    new(UdfListItemSortOption.Name)
                },
                Filter = new UdfListItemFilter
                {
                    Iid = new IntFilter
                    {
                        Type = IntMatchType.Equality,
                        Values = new List<int>(selectedItems)
                    },
                    ParentUserDefinedField = new ReferencedEntityIntIdFilter
                    {
                        Iid = new IntFilter
                        {
                            Type = IntMatchType.Equality,
                            Values = new List<int> { udFieldsId }
                        }
                    }
                },
            };

            var items = await _udfListItemsRepository.Search(advancedFilter);
            return response.SetData(items);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, $"A problem occurred while retrieving selected user-defined multi-select list items.", ex);
            response.AddInfo<Failure>("A problem occurred while retrieving selected user-defined multi-select list items.");
        }
        return response;
    }

    private async Task<bool> IsUserAuthorized(Users.Interfaces.IUserIds initiatingUser)
    {
        return await _claimsAuthorizer.Authorize(RequiredClaim, initiatingUser);
    }
}
