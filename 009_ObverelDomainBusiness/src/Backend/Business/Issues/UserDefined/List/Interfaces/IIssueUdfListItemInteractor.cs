using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.UserDefined.List.Interfaces
{
    /// <summary>
    /// Provides methods for managing user-defined list item options for issue user-defined fields. Supports creation, search and activation.
    /// </summary>
    public interface IIssueUdfListItemInteractor
    {
        /// <summary>
        /// Updates the active status of a user-defined list item for an issue user-defined field.
        /// </summary>
        /// <param name="id">Represents the id of the item.</param>
        /// <param name="isActive">Indicates whether the item is active.</param>
        /// <param name="initiatingUser">The initiating user.</param>
        Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser);

        /// <summary>
        /// Searches for list items that match the specified user-defined field, supporting paging, filtering, and sorting.
        /// </summary>
        /// <param name="listItemFilter">The advanced filter definition for user-defined field list item retrieval.</param>
        /// <param name="requestingUserId">The identifier of the user initiating the request.</param>
        /// <returns>The matching user-defined list items.</returns>
        Task<ServiceLayerResponse<IEnumerable<ViewUdfListItem>>> Search(AdvancedUdfListItemRootFilter listItemFilter, string requestingUserId);

        /// <summary>
        /// Creates a new user-defined list item option for an issue user-defined field.
        /// </summary>
        /// <param name="listItem">The list item to create.</param>
        /// <param name="initiatingUser">The identifier of the user initiating the request.</param>
        /// <returns>Service layer response with the id of the new list item.</returns>
        Task<ServiceLayerResponse<int>> Create(CreateUdfListItem listItem, IUserIds initiatingUser);
    }
}
