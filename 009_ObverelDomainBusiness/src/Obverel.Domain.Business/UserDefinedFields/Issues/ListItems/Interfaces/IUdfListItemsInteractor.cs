/*
 * Contract for managing the list items of user-defined fields for an initiating user, covering
 * paged search, single and batch creation, update, and deletion by numeric iid.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Interfaces
{
    public interface IUdfListItemsInteractor
    {
        Task<PagedServiceLayerResponse<ViewUdfListItem>> Search(AdvancedUdfListItemRootFilter filter,
            IUserIds initiatingUser);

        Task<ServiceLayerResponse<ViewUdfListItem>> Create(CreateUdfListItem udfListItem,
            IUserIds initiatingUser);

        /// <summary>
        /// The batch variant returns no item views, only an overall service response.
        /// </summary>
        Task<ServiceLayerResponse> CreateMany(IEnumerable<CreateUdfListItem> createListItems,
            IUserIds initiatingUser);

        Task<ServiceLayerResponse<ViewUdfListItem>> Update(UpdateUdfListItem udfListItem, IUserIds initiatingUser);

        /// <summary>
        /// Deletion takes the item's iid rather than a model.
        /// </summary>
        Task<ServiceLayerResponse> Delete(int iid, IUserIds initiatingUser);
    }
}
