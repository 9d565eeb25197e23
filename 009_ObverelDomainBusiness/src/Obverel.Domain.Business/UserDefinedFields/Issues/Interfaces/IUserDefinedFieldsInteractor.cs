/*
 * Contract for managing user-defined fields on behalf of an initiating user, with paged search,
 * single create and update returning the field view, and deletion by numeric id.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Interfaces
{
    public interface IUserDefinedFieldsInteractor
    {
        Task<PagedServiceLayerResponse<ViewUserDefinedField>> Search(AdvancedUserDefinedFieldRootFilter rootFilter, IUserIds initiatingUser);

        Task<ServiceLayerResponse<ViewUserDefinedField>>Create(UserDefinedFieldBase userDefinedFieldToInsert, IUserIds initiatingUser);

        /// <summary>
        /// Creates a field together with its list items in one call and returns no field view,
        /// unlike Create.
        /// </summary>
        Task<ServiceLayerResponse> CreateWithListItems(CreateUserDefinedFieldWithListItems udfWithListItems, IUserIds initiatingUser);

        Task<ServiceLayerResponse<ViewUserDefinedField>> Update(UpdateUserDefinedField userDefinedFieldToUpdate, IUserIds initiatingUser);

        Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser);

        /// <summary>
        /// Switches a list field from single-select to multi-select, identified only by its field
        /// id.
        /// </summary>
        Task<ServiceLayerResponse> ConvertListUdfFromSingleToMultiSelect(int udFieldsId, IUserIds initiatingUser);

    }
}
