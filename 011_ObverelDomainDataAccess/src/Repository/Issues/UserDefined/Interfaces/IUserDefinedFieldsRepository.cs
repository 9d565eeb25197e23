/*
 * Maintains user-defined fields: search, create, update, delete, count, existence check and lookup
 * by iid. It also has bulk steps that convert a field's data from single to multi select or delete
 * its stored data. Each of these steps is keyed by the field id and works on one store of data:
 * issue, entity, search, list or associated data.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;

public interface IUserDefinedFieldsRepository
{
    Task<Paged<ViewUserDefinedField>> Search(AdvancedUserDefinedFieldRootFilter rootFilter);
    Task<int> Create(UserDefinedFieldBase userDefinedFieldToInsert, string initiatingUserId);
    Task Update(UpdateUserDefinedField userDefinedFieldToUpdate, string initiatingUserId);
    Task Delete(int id, string initiatingUserId);
    Task<int> GetUserDefinedFieldCount();

    /// <summary>
    /// Converts the field itself and records the initiating user; the data conversions below take
    /// no user id.
    /// </summary>
    Task ConvertSingleSelectToMultiSelect(int udFieldsId, string initiatingUserId);
    Task ConvertExistingIssueDataFromSingleToMultiSelect(int udFieldsId);
    Task ConvertExistingIssueListDataFromSingleToMultiSelect(int udFieldsId);
    Task ConvertExistingEntityDataFromSingleToMultiSelect(int udFieldsId);
    Task ConvertExistingEntityListDataFromSingleToMultiSelect(int udFieldsId);
    Task ConvertExistingIssueSearchDataFromSingleToMultiSelect(int udFieldsId);
    Task ConvertExistingIssueListSearchDataFromSingleToMultiSelect(int udFieldsId);

    /// <summary>
    /// Each of these deletes records the initiating user id.
    /// </summary>
    Task DeleteExistingIssueData(int udFieldsId, string initiatingUserId);
    Task DeleteExistingEntityData(int udFieldsId, string initiatingUserId);
    Task DeleteExistingIssueSearchData(int udFieldsId, string initiatingUserId);
    Task DeleteExistingAssociatedIssuesData(int udFieldsId, string initiatingUserId);
    Task DeleteExistingAssociatedEntityData(int udFieldsId, string initiatingUserId);
    Task DeleteListData(int udFieldsId, string initiatingUserId);
    Task<bool> DoesExist(UserDefinedFieldFilter existenceFilter);
    /// <summary>
    /// Returns a non-nullable view for the given iid.
    /// </summary>
    Task<ViewUserDefinedField> GetById(int iid);
}
