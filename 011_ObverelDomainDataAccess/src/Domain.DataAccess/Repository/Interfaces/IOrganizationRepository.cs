/*
 * Declares data access for organizations. It covers lookups by id, lists filtered by a partial
 * name for a user, user-defined field list options, per-user logos and site title, membership and
 * editing checks, and writes such as update, patch, add memberships and delete. Each write takes
 * the id of the user who starts it. User-defined field definitions come through the inherited
 * retrieval interface.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Menus;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    /// <summary>
    /// Inherits GetUdfDefinitions, so callers can fetch user-defined field definitions from this
    /// repository too.
    /// </summary>
    public interface IOrganizationRepository : IUdfDefinitionRetrievalRepository
    {
        /// <summary>
        /// Async and synchronous forms of the same lookup by organization id.
        /// </summary>
        Task<ExistingOrganization> GetOrganizationAsync(int organizationId);
        ExistingOrganization GetOrganization(int organizationId);
        Task<IEnumerable<ExistingOrganization>> GetOrganizationMembershipsForUser(string userId, string partialOrganizationName);
        Task<IEnumerable<ExistingOrganization>> GetViewableOrganizationsForUser(string userId, string partialOrganizationName);
        /// <summary>
        /// The result type holds filtered id-and-name rows together with an unfiltered total. Ids
        /// in organizationIdsToExclude are left out. The AsUserAdmin variant below takes the same
        /// arguments.
        /// </summary>
        Task<FilteredOrganizationIdsAndNamesWithUnfilteredTotal> GetFilteredOrganizationsIdAndNameWithExclusions(string partialOrganizationName, IEnumerable<int> organizationIdsToExclude, string userId);
        Task<FilteredOrganizationIdsAndNamesWithUnfilteredTotal> GetFilteredOrganizationsIdAndNameWithExclusionsAsUserAdmin(string partialOrganizationName, IEnumerable<int> organizationIdsToExclude, string userId);
        /// <summary>
        /// Callers check this before letting the user edit issues in that organization.
        /// </summary>
        Task<bool> IsUserRestrictedFromEditingIssuesForOrg(string userId, int accessToOrganization);
        /// <summary>
        /// There are five parallel lookups, one per organization list field slot, and each fetches
        /// a single option by its id.
        /// </summary>
        Task<OrganizationUdfOption> GetUdfListOneOptionById(int id);
        Task<OrganizationUdfOption> GetUdfListTwoOptionById(int id);
        Task<OrganizationUdfOption> GetUdfListThreeOptionById(int id);
        Task<OrganizationUdfOption> GetUdfListFourOptionById(int id);
        Task<OrganizationUdfOption> GetUdfListFiveOptionById(int id);
        Task UpdateLogo(int organizationId, string logoType, string logoFilename, string initiatingUserId);
        Task<Logo> GetTitleBarLogoFilenameAndUrlForUser(string userId);
        Task<string> GetSiteTitleForUser(string userId);
        Task<Logo> GetMainMenuLogoFilenameAndUrlForUser(string userId);
        Task<IEnumerable<ExistingOrganization>> GetAllOrganizations();
        Task Update(UpdateOrganization organization, string initiatingUser);
        Task<Paged<ExistingOrganization>> GetPaged(OrganizationFilter filter);
        Task<ExistingOrganization> GetPrimaryForUser(UserFilter filter);
        Task AddMemberships(int organizationId, IEnumerable<UserOrganizationMembership> memberships, string initiatingUser);
        /// <summary>
        /// Besides the target, the caller must supply the organization that users are to get as
        /// their new primary organization.
        /// </summary>
        Task Delete(int targetOrganizationId, int usersNewPrimaryOrganizationId, string initiatingUser);
        /// <summary>
        /// These four methods manage list-type user-defined fields and their options. The save
        /// returns the saved options, and the delete reports its outcome as a bool.
        /// </summary>
        Task<UdfDefinition> GetUserDefinedFieldDefinitionWithoutListOptions(int udfId);
        Task<Paged<ListUdfOption>> GetPagedUserDefinedFieldListOptions(int udfListId, ListUdfOptionFilter filter);
        Task<IEnumerable<ListUdfOption>> SaveListUserDefinedFieldOptions(int udfListId, IEnumerable<ListUdfOption> udfListOptions, string initiatingUserId);
        Task<bool> DeleteListUserDefinedFieldOption(int udfListId, int udfListOptionId);
        Task<bool> IsUserMemberOfOrganization(string userId, int organizationId);
        Task<ExistingOrganization> Patch(PatchOrganizationRequest organization, string initiatingUserId);
        Task<bool> ExistsAsync(int organizationId);
    }
}
