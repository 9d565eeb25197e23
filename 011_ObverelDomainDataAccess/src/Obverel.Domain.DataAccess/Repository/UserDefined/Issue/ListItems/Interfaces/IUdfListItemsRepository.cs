/*
 * Declares asynchronous operations on list items of user-defined issue fields. These cover paged
 * search, single and bulk creation, update, deletion, existence and uniqueness checks, and
 * toggling the active state. Each write method takes an optional initiating user id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;

public interface IUdfListItemsRepository
{
    Task<Paged<ViewUdfListItem>> Search(AdvancedUdfListItemRootFilter rootFilter);

    Task<int> Create(CreateUdfListItem udfListItem, string? initiatingUserId);

    Task CreateMany(IEnumerable<CreateUdfListItem> udfListItems, string? initiatingUserId);

    Task Update(UpdateUdfListItem udfListItem, string? initiatingUserId);

    Task DeleteListData(int iid, string? initiatingUserId);

    Task DeleteIssueData(int iid, string? initiatingUserId);

    Task<bool> DoesExist(UdfListItemFilter filter);

    Task<bool> IsUnique(int parentIid, string name);

    Task<bool> AreUnique(List<KeyValuePair<int, string>> listItems);

    /// <summary>
    /// Unlike the two-argument overload, this one also receives the item's own iid alongside the
    /// parent iid and name.
    /// </summary>
    Task<bool> IsUnique(int iid, int parentIid, string name);

    Task SetActiveState(int iid, bool isActive, string? initiatingUserId);
}
