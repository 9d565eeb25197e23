/*
 * Orchestrator contract behind user-defined field changes. Its methods return bare tasks or an int
 * instead of service responses, except InsertWithListItems.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces
{
    public interface IUserDefinedFieldOrchestrator
    {
        /// <summary>
        /// Returns an int rather than a service response or field view.
        /// </summary>
        Task<int> Insert(UserDefinedFieldBase userDefinedFieldToInsert,IUserIds initiatingUser);
        Task<ServiceLayerResponse> InsertWithListItems(CreateUserDefinedFieldWithListItems udfWithListItemsToInsert, IUserIds initiatingUser);

        Task Update(UpdateUserDefinedField userDefinedFieldToUpdate, IUserIds initiatingUser);

        Task Delete(int id, IUserIds initiatingUser);
        /// <summary>
        /// Takes only the field id and the initiating user.
        /// </summary>
        Task ConvertSingleSelectToMultiSelect(int udFieldsId, IUserIds initiatingUser);
    }
}
