/*
 * Reads quick picks as a search-filtered drop-down for a user, as a full list, as a page filtered
 * by one search field, or singly by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models.QuickPick;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IQuickPickRepository
    {
        Task<IList<ComboBoxItem>> GetQuickPicksForNonSubmitIssueDropDown(string userId, bool includePrivate, string searchText);
        Task<IList<QuickPick>> GetQuickPicks();
        Task<IList<QuickPickListAll>> GetQuickPickListAll(int pageNumber, KeyValuePair<QuickPickSearchField, object> filter);
        Task<QuickPick> GetById(int id);
        /// <summary>
        /// Answers whether every id in the list exists.
        /// </summary>
        Task<bool> DoAllExist(List<int> issueFormIds);
    }
}
