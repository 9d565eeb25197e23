/*
 * Reads multi-select list items and the items selected for a field on an entity, plus a write that
 * sets those selections.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.UserDefined.List;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;

public interface IMultiSelectListRepository
{
    Task<IEnumerable<MultiSelectListItem>> Get(MultiSelectListItemFilter filter);
    Task<Paged<MultiSelectListItem>> GetPaged(MultiSelectListItemFilter filter);
    Task<IEnumerable<ExistingListItem>?> GetSelectedListItems(int fieldId, int entityId);
    /// <summary>
    /// Adds a flag to ignore active status and an optional entity id on top of the list item
    /// filter; the page may be null.
    /// </summary>
    Task<Paged<ExistingListItem>?> GetFilteredListItems(ListItemFilter filter, bool shouldIgnoreActiveStatus, int? entityId);
    /// <summary>
    /// Takes a collection of list item ids and returns a nullable int.
    /// </summary>
    Task<int?> SetSelectedItems(int entityId, int udFieldId, ICollection<int> listItemIds);
}
