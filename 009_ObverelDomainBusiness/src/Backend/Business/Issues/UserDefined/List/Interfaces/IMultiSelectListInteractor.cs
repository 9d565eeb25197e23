using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.UserDefined.List;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.UserDefined.List.Interfaces
{
    /// <summary>
    /// Adds support for multi-select feature to allow reading of UDFs with multi-select.
    /// </summary>
    public interface IMultiSelectListInteractor
    {
        /// <summary>
        /// Gets list of items selected.
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="udFieldsId"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse<IEnumerable<ExistingListItem>>> GetSelectedListItems(int entityId, int udFieldsId, IUserIds initiatingUser);

        /// <summary>
        ///  Returns list of filtered items.
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<PagedServiceLayerResponse<ViewUdfListItem>> GetFilteredListItems(GetFilteredListItemsInput inputData, IUserIds initiatingUser);

        /// <summary>
        /// Gets the details of the selected items.
        /// </summary>
        /// <param name="udFieldsId"></param>
        /// <param name="selectedItems"></param>
        Task<ServiceLayerResponse<IEnumerable<ViewUdfListItem>>> GetSelectedItemInfo(int udFieldsId, IEnumerable<int> selectedItems, IUserIds initiatingUser);
    }
}
