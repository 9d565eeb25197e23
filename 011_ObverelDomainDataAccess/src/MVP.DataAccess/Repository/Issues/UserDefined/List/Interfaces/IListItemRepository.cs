/*
 * Reads list items by filter, either as a full sequence or as a page.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.UserDefined.List;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List.Interfaces;

public interface IListItemRepository
{
    Task<IEnumerable<ExistingListItem>> Get(ListItemFilter filter);
    /// <summary>
    /// An overload of Get that also takes an optional selected option.
    /// </summary>
    Task<IEnumerable<ExistingListItem>> Get(ListItemFilter filter, int? selectedOption);
    Task<Paged<ExistingListItem>> GetPaged(ListItemFilter filter);
}
