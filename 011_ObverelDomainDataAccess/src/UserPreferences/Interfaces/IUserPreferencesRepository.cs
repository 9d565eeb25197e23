/*
 * Per-user preference storage, mostly keyed by the string user id. It covers page size reads and
 * writes, the current language id, and the organization membership ids the user can access. The
 * whole UserPreference record can be read by string id or by int iid.
 */
using Obverel.Domain.Models.Preferences;
using System.Threading.Tasks;
using System.Collections.Generic;
using Obverel.Domain.Models.Interfaces;

namespace Obverel.Domain.DataAccess.Repository.UserPreferences.Interfaces
{
    public interface IUserPreferencesRepository
    {
        Task<int> GetPageSizePreference(string userId);

        /// <summary>
        /// Returns int? where GetPageSizePreference returns int, so this one can yield null.
        /// </summary>
        Task<int?> GetPageSizePreferenceOrDefault(string userId);

        Task SetPageSizePreference(string userId, SetPageSizePrefrence pageSizePrefrence);

        Task SetPageSizePreferenceAndSctualPageSizePrefrence(string userId, SetPageSizePrefrenceAndSctualPageSizePrefrence imput);

        Task<int?> GetCurrentLanguageId(string userId);

        Task<IEnumerable<int>> GetOrganizationMembershipsUserHasAccessTo(string userId);

        Task SetCurrentLanguageId(string userId, int languageId);

        Task SetUserOrganizationMemberships(string userId, IEnumerable<int> organizationmembershipsIds);

        Task<UserPreference?> Get(string userId);

        Task<UserPreference?> Get(int userIid);
    }
}
