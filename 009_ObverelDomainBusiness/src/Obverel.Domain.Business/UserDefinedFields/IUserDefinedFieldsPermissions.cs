/*
 * Permission checks for the items of a user-defined field list: each takes the user and the list
 * id and answers with a boolean for one action.
 */
using Obverel.Domain.Business.Users.Interfaces;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.UserDefinedFields;

public interface IUserDefinedFieldsPermissions
{
    Task<bool> DoesUserHavePermissionToAddUdfListItems(IUserIds user, int udfListId);
    Task<bool> DoesUserHavePermissionToEditUdfListItems(IUserIds user, int udfListId);
    Task<bool> DoesUserHavePermissionToDeleteUdfListItems(IUserIds user, int udfListId);
    Task<bool> DoesUserHavePermissionToListUdfListItems(IUserIds user,int udfListId);
}
