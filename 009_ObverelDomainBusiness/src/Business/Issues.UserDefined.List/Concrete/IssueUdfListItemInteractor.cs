using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined.List.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.UserDefined.List;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.UserDefined.List;

public class IssueUdfListItemInteractor : IIssueUdfListItemInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IUdfListItemsRepository _udfListItemsRepository;
    private readonly IValidator<ListItemFilter> _listItemFilterValidator;
    private readonly IValidator<CreateUdfListItem>_createListItemValidator;
    private readonly ILogger<IssueUdfListItemInteractor> _logger;

    public IssueUdfListItemInteractor(
        IClaimsAuthorizer claimsAuthorizer,
        IUdfListItemsRepository udfListItemsRepository,
        IValidator<ListItemFilter> listItemFilterValidator,
        IValidator<CreateUdfListItem>  createListItemValidator,
        ILogger<IssueUdfListItemInteractor> logger)
    {
        _claimsAuthorizer = claimsAuthorizer;
        _udfListItemsRepository = udfListItemsRepository;
        _listItemFilterValidator = listItemFilterValidator;
        _createListItemValidator = createListItemValidator;
        _logger = logger;
    }

    /// <summary>
    /// Sets a user-defined multi-select list item's state to active or inactive
    /// </summary>
    /// <param name="id">id of the list item</param>
    /// <param name="isActive">The active status</param>
    /// <param name="initiatingUser">Contains the id of the user that is setting the active status</param>
    /// <returns>A boolean on whether the function succeeded or not</returns>
    public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive,
        Users.Interfaces.IUserIds initiatingUser)
    {
        try
        {
            var response = new ServiceLayerResponse<bool>();
            
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageUserDefinedFields,
                    initiatingUser))
                return response.AddInfo<Unauthorized>("You do not have permission to edit user-defined list items.");

            await _udfListItemsRepository.SetActiveState(id, isActive, initiatingUser.Id);

            return response.SetData(true);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, ex.Message, ex);
            return new ServiceLayerResponse<bool>()
                .AddInfo<Failure>("Something went wrong.")
                .SetData(false);
        }
    }
    
    /// <summary>
    /// This function returns the user-defined list items that match the given filter
    /// </summary>
    /// <returns>A paginated list of user-defined list items</returns>
    public async Task<ServiceLayerResponse<IEnumerable<ViewUdfListItem>>> Search(AdvancedUdfListItemRootFilter filter, string requestingUserId)
    {
        var response = new ServiceLayerResponse<IEnumerable<ViewUdfListItem>>();

        try
        {
            filter.Sorts =
            [
                new Sort<UdfListItemSortOption>(UdfListItemSortOption.ParentField),
                new Sort<UdfListItemSortOption>(UdfListItemSortOption.Name),
            ];
            
            var result = await _udfListItemsRepository.Search(filter);
            
            if (result != null)
                response.SetData(result);
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while trying to search for user-defined list items.", ex);
            response.AddInfo<Error>("A problem occurred while trying to search for user-defined list items.");
        }

        return response;
    }
    
    /// <summary>
    /// Used to create new user-defined multi-select list item
    /// </summary>
    /// <param name="listItem">Contains the properties of the new list item</param>
    /// <param name="initiatingUser">Contains the id of the user who is creating the new list item</param>
    /// <returns>An integer representing the unique id of the list item</returns>
    public async Task<ServiceLayerResponse<int>> Create(CreateUdfListItem listItem,
        Users.Interfaces.IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<int>();

        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ManageUserDefinedFields, initiatingUser))
                return response.AddInfo<Unauthorized>("You do not have permission to create user-defined list items.");
            
            await response.AddValidationAsync(_createListItemValidator, listItem);

            if (response.IsSuccess)
            {
                var id = await _udfListItemsRepository.Create(listItem, initiatingUser.Id);
                response.SetData(id);
            }
            
            return response;
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while trying to create the user-defined list item.", ex);
            response.AddInfo<Error>("A problem occurred while trying to create the user-defined list item.");
        }

        return response;
    }
}
