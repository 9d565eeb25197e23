/*
 * Manages the Issue Hub's views (tabs): it lists them for administration and per user, enables and
 * disables them, and adds, clones, renames, reorders, deletes and pages them. Each call reads four
 * feature flags from application parameters through GetStateOfRelevantFeatures, and CanBeToggled,
 * GetToolTip and the permission filter all consult them. The per-user lists start from
 * GetAllTabsForAdministrationView and drop every id in the deny list built by
 * GetTabIdsUserDoesNotHavePermissionFor, which combines licence permission flags, feature flags,
 * reminders and restricted custom tabs. EnableTab and DisableTab first validate, and only a
 * Pending result lets SetTabState write the change. Label placeholders are translated only after
 * SetupTranslations has been awaited.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.IssueHub.Exceptions;
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.IssueHub.Models;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.IssueHub;
using Obverel.Domain.Models.IssueHubViews;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.Models.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Domain.Business.IssueHub
{
    /// <summary>
    /// Holds only the injected collaborators, so each method reads tabs, parameters and
    /// restrictions fresh and keeps no state between calls.
    /// </summary>
    public class IssueHubTabs : IIssueHubTabs
    {
        IApplicationParameterInteractor _parameters;
        IApplicationLicenseInteractor _licensing;
        ICalendarRepository _calendarRepository;
        IIssueHubTabsRepository _issueHubTabsRepository;
        ILabelTranslator _labelTranslator;
        IRestrictionsRepository _restrictionsRepository;
        IUserRepository _userRepository;
        IIssueHubSortsRepository _issueHubSortsRepository;
        IClaimsAuthorizer _claimsAuthorizer;
        IValidator<IssueHubViewFilter> _filterValidator;

        /// <summary>
        /// Stores each dependency as given, with no null checks.
        /// </summary>
        public IssueHubTabs(IApplicationParameterInteractor parameters,
            IApplicationLicenseInteractor licensing,
            ICalendarRepository calendarRepository,
            IIssueHubTabsRepository issueHubTabsRepository,
            ILabelTranslator labelTranslator,
            IRestrictionsRepository restrictionsRepository,
            IUserRepository userRepository,
            IIssueHubSortsRepository issueHubSortsRepository,
            IClaimsAuthorizer claimsAuthorizer,
            IValidator<IssueHubViewFilter> filterValidator)
        {
            _parameters = parameters;
            _licensing = licensing;
            _calendarRepository = calendarRepository;
            _issueHubTabsRepository = issueHubTabsRepository;
            _labelTranslator = labelTranslator;
            _restrictionsRepository = restrictionsRepository;
            _userRepository = userRepository;
            _issueHubSortsRepository = issueHubSortsRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _filterValidator = filterValidator;
        }

        /// <summary>
        /// AddTab uses this fixed name as is; it is not made unique or checked against the name
        /// length limit.
        /// </summary>
        private string generateNewTabName()
        {
            return "New View";
        }
        /// <summary>
        /// Builds the clone's name from the source tab's stored, untranslated DisplayName plus the
        /// copy suffix, keeping the result within _maximumTabNameLength.
        /// </summary>
        private async Task<string> GetClonedTabName(Guid tabId)
        {
           var retrievedTab = await _issueHubTabsRepository.GetTabWithId(tabId.ToString());
            var name = retrievedTab?.DisplayName;
            // Example: a 48-character name plus the 7-character suffix is 55, over 50, so the name
            // is cut to 43 characters and the result is exactly 50. If the tab is not found, name
            // is null and C# concatenation returns just the suffix.
            if ((name?.Length ?? 0) + _appendedCloneIdentifier.Length > _maximumTabNameLength)
            {
                name = name?.Substring(0, _maximumTabNameLength - _appendedCloneIdentifier.Length);
            }
            return name + _appendedCloneIdentifier;
        }
        /// <summary>
        /// Failure is checked before NotFound, so an id locked by a disabled feature reports
        /// Failure even when no such tab exists. new Guid(id) throws on text that is not a GUID,
        /// and the callers' catch blocks turn that into Failure.
        /// </summary>
        private ToggleInteractorResult SharedTabToggleValidation(string id, IssueHubTab existingTab)
        {
            if (!CanBeToggled(new Guid(id), GetStateOfRelevantFeatures()))
            {
                return ToggleInteractorResult.Failure;
            }
            if (existingTab == null)
            {
                return ToggleInteractorResult.NotFound;
            }
            return ToggleInteractorResult.Pending;
        }
        /// <summary>
        /// Enable validation loads every tab once and uses that list both for the active-count
        /// limit and for the lookup.
        /// </summary>
        private async Task<ToggleInteractorResult> ValidateEnableTabRequest(string id)
        {
            var allTabs = (await _issueHubTabsRepository.GetAllTabs()).ToList();
            // The limit is checked first. When 50 tabs are already active, every enable request
            // returns Failure, even for an unknown or already active tab.
            if (allTabs.FindAll(tab => tab.IsActive).Count() >= _maximumTabCount)
            {
                return ToggleInteractorResult.Failure;
            }
            var existingTab = allTabs.FirstOrDefault(tab => tab.Id.ToString() == id);
            var sharedValidation = SharedTabToggleValidation(id, existingTab);
            if (sharedValidation != ToggleInteractorResult.Pending)
            {
                return sharedValidation;
            }
            // existingTab is non-null here because the shared validation returns NotFound
            // otherwise. Enabling an active tab is reported as a conflict rather than silently
            // succeeding.
            return existingTab.IsActive ? ToggleInteractorResult.ConflictWithResourceState : ToggleInteractorResult.Pending;
        }

        /// <summary>
        /// Disabling needs no count check, since it can only lower the number of active tabs.
        /// </summary>
        private async Task<ToggleInteractorResult> ValidateDisableTabRequest(string id)
        {
            var retrievedTab = await _issueHubTabsRepository.GetTabWithId(id);
            var sharedValidation = SharedTabToggleValidation(id, retrievedTab);
            if (sharedValidation != ToggleInteractorResult.Pending)
            {
                return sharedValidation;
            }

            if (!retrievedTab.IsActive)
            {
                return ToggleInteractorResult.ConflictWithResourceState;
            }

            return ToggleInteractorResult.Pending;
        }

        /// <summary>
        /// Always reports Success once the repository call returns; exceptions pass up to the
        /// try/catch in EnableTab or DisableTab.
        /// </summary>
        private async Task<ToggleInteractorResult> SetTabState(string id, bool desiredState, string actingUser)
        {
            await _issueHubTabsRepository.SetTabState(id, desiredState, actingUser);

            return ToggleInteractorResult.Success;
        }

        /// <summary>
        /// A tab is locked while the feature it depends on is off, and the Submitter tab is locked
        /// always. A null tabId matches no constant, so it returns true.
        /// </summary>
        private static bool CanBeToggled(Guid? tabId, FeaturesThatAffectTabs features)
        {
            if (!features.AreTasksEnabled &&
                (tabId == IssueHubTab.TaskAssigneeId || tabId == IssueHubTab.TaskAvailableId))
            {
                return false;
            }
            if (!features.IsCalendarEnabled &&
                tabId == IssueHubTab.RemindersId)
            {
                return false;
            }
            if (!features.IsNextActionEnabled &&
                (tabId == IssueHubTab.NextActionId || tabId == IssueHubTab.AssigneeNextActionId))
            {
                return false;
            }

            if (!features.AreGlobalIssuesEnabled &&
                tabId == IssueHubTab.GlobalIssuesId)
            {
                return false;
            }
            if (
                tabId == IssueHubTab.SubmitterId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the tooltip message for the given tab.
        /// </summary>
        private static string GetToolTip(Guid? tabId, FeaturesThatAffectTabs features)
        {
            // The checks mirror CanBeToggled in the same order, so a locked tab gets the message
            // naming the first reason that locks it. The brace placeholders are resolved by
            // TranslateLabels in GetAllTabsForAdministrationView.
            if (!features.AreTasksEnabled &&
                (tabId == IssueHubTab.TaskAssigneeId || tabId == IssueHubTab.TaskAvailableId))
            {
                return "You must enable Tasks in order to enable this view.  This can be done on the Optional Fields page.";
            }
            if (!features.IsCalendarEnabled &&
                tabId == IssueHubTab.RemindersId)
            {
                return "You must enable the Calendar in order to enable this view.  This can be done on the Features page.";
            }
            if (!features.IsNextActionEnabled &&
                (tabId == IssueHubTab.NextActionId || tabId == IssueHubTab.AssigneeNextActionId))
            {
                return "You must enable Next Action in order to enable this view.  This can be done on the Optional Fields page.";
            }

            if (!features.AreGlobalIssuesEnabled &&
                tabId == IssueHubTab.GlobalIssuesId)
            {
                return "You must enable Global {custom.issue.label.plural} in order to enable this view.  This can be done on the Features page.";
            }
            if (
                tabId == IssueHubTab.SubmitterId)
            {
                return "The As {custom.submitter.label} View can not be disabled.";
            }

            return "Use the switch to determine whether this view should be visible on the {custom.issue.label} Hub page.";
        }

        /// <summary>
        /// Only the Reports and Reminders tabs are flagged as having no counts; every other id,
        /// custom tabs included, reports counts.
        /// </summary>
        private static bool HasCounts(Guid tabId)
        {
            return tabId != IssueHubTab.ReportsId && tabId != IssueHubTab.RemindersId;
        }

        /// <summary>
        /// Re-reads the parameters on every call, treating a missing value as false. The positional
        /// arguments must stay in the order of the FeaturesThatAffectTabs constructor: tasks, next
        /// action, global issues, calendar.
        /// </summary>
        private FeaturesThatAffectTabs GetStateOfRelevantFeatures()
        {
            return new FeaturesThatAffectTabs(_parameters.GetApplicationParameterValueOrDefaultAsBoolean("UseTasks", false, false),
                _parameters.GetApplicationParameterValueOrDefaultAsBoolean("UseNextActionBy", false, false),
                _parameters.GetApplicationParameterValueOrDefaultAsBoolean("UseGlobalIssues", false, false),
                _parameters.GetApplicationParameterValueOrDefaultAsBoolean("UseCalendar", false, false));
        }

        /// <summary>
        /// Gathers the user's licence permissions, whether they have any reminders as of
        /// DateTime.Now, and the restricted custom tabs they cannot reach, then hands these to the
        /// overload below.
        /// </summary>
        private async Task<IEnumerable<Guid>> GetTabIdsUserDoesNotHavePermissionFor(string userId)
        {
            var userPermissions = _licensing.GetApplicationUserPermissionsForUserID(userId).Permissions;
            var doesUserHaveReminders = await _calendarRepository.DoesUserHaveAnyReminders(userId, DateTime.Now);
            var customTabs = await GetCustomTabsUserDoesNotHavePermissionFor(userId);
            return GetTabIdsUserDoesNotHavePermissionFor(userPermissions, doesUserHaveReminders, customTabs);
        }

        /// <summary>
        /// Builds a deny list rather than an allow list, so any tab id not named here, including
        /// unrestricted custom tabs, stays visible.
        /// </summary>
        private IEnumerable<Guid> GetTabIdsUserDoesNotHavePermissionFor(Permission permission, bool doesUserHaveReminders,
            IEnumerable<Guid> customTabsUserDoesNotHavePermissionFor)
        {
            var features = GetStateOfRelevantFeatures();

            var hasPermToSubmitter = permission.HasFlag(Permission.ViewAssignedOrOrganizationIssues);
            var hasPermToAssignee = permission.HasFlag(Permission.ViewIssues);
            var hasPermToEntered = permission.HasFlag(Permission.ViewEnteredIssues);
            var hasPermToTask = permission.HasFlag(Permission.UseTaskManagement);

            var idsOfTabsUserDoesNotHavePermissionToSee = new List<Guid>();

            // Reminders is hidden when the calendar is off or the user has no reminders, even if
            // the calendar is on.
            if (!features.IsCalendarEnabled || !doesUserHaveReminders)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.RemindersId); 
            }
            if (!features.AreGlobalIssuesEnabled)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.GlobalIssuesId);
            }
            // Summary is hidden only when the user lacks all three issue-view permissions and also
            // cannot use tasks. Example: a user with only UseTaskManagement, with tasks enabled,
            // keeps Summary.
            if (!hasPermToSubmitter && !hasPermToAssignee && !hasPermToEntered)
            {
                if (!hasPermToTask || !features.AreTasksEnabled)
                {
                    idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.SummaryId);
                }
            }
            if (!hasPermToEntered)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.EntererId);
            }
            if (!hasPermToAssignee)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.AssigneeId);
            }
            // The assignee next-action tab needs ViewIssues plus next action enabled, while the
            // next-action tab below needs ViewAssignedOrOrganizationIssues plus next action
            // enabled.
            if (!hasPermToAssignee || !features.IsNextActionEnabled)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.AssigneeNextActionId);
            }
            if (!features.IsNextActionEnabled || !hasPermToSubmitter)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.NextActionId);
            }
            if (!permission.HasFlag(Permission.AssignIssuesOrMarkComplete))
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.UnAssignedId);
            }
            // Both task tabs share one condition: tasks must be enabled and the user must hold
            // UseTaskManagement.
            if (!features.AreTasksEnabled || !hasPermToTask)
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.TaskAssigneeId);
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.TaskAvailableId);
            }
            // Reports stays visible if the user holds any one of the three report permissions.
            if (!permission.HasFlag(Permission.RunIssuesReport) &&
                !permission.HasFlag(Permission.RunCustomIssuesReport) &&
                !permission.HasFlag(Permission.RunFollowUp100Report))
            {
                idsOfTabsUserDoesNotHavePermissionToSee.Add(IssueHubTab.ReportsId);
            }

            // Restricted custom tabs are appended last. Callers only use Contains, so order and
            // duplicates do not matter.
            idsOfTabsUserDoesNotHavePermissionToSee.AddRange(customTabsUserDoesNotHavePermissionFor);
            return idsOfTabsUserDoesNotHavePermissionToSee;
        }

        /// <summary>
        /// Sysadmins get an empty list and see every restricted custom tab. A user record that is
        /// not found counts as non-admin.
        /// </summary>
        private async Task<List<Guid>> GetCustomTabsUserDoesNotHavePermissionFor(string userId)
        {
            var isSysAdmin = (await _userRepository.GetUserInfoForClaimCheck(userId))?.IsSysAdmin ?? false;

            if (isSysAdmin)
            {
                return Enumerable.Empty<Guid>().ToList();
            }

            List<Guid> tabs = new List<Guid>();
            // Only active custom tabs that have at least one restriction are checked, with one
            // access query per tab; unrestricted custom tabs never reach the list.
            foreach (var tab in (await GetActiveCustomTabRestrictions()))
            {
                if (tab.Id.HasValue
                    && !(
                        await _restrictionsRepository.DoesUserHaveAccessToRestrictedEntity(userId,
                            RestrictedEntityType.IssueHubTab,
                            tab.Id.ToString())))
                {
                    tabs.Add(tab.Id.Value);
                }
            }
            return tabs;
        }


        /// <summary>
        /// Gets the IDs of all the active tabs the given user has permission to access.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>a collections of ids.  ids may be null if any of the active tabs do not have ids (which should never happen)</returns>
        public async Task<IEnumerable<Guid?>> GetActiveTabIds(CreateUser user)
        {
            // This overload works from an in-memory user rather than looking one up, and it does
            // not check reminders.
            var allTabs = await GetAllTabsForAdministrationView();

            // Groups every IssueHubTab restriction by item. A tab is denied unless one of its
            // restrictions names the user's primary organization. ItemIDs that do not parse become
            // Guid.Empty and are dropped.
            var customTabs =
                (await _restrictionsRepository.GetRestrictionsByRestrictedEntityType(
                    RestrictedEntityType.IssueHubTab))
                .GroupBy(sw => sw.ItemID)
                .Where(grp => !grp.Any(sw => sw.WithWhom == "Organization" &&
                             sw.WithWhomID == user.PrimaryOrganizationId.ToString()))
                .Select(grp => Guid.TryParse(grp.Key, out var outGuid) ? outGuid : Guid.Empty)
                .Distinct()
                .Where(g => g != Guid.Empty);

            // Passing false for reminders puts the Reminders id in the deny list for every
            // non-sysadmin.
            var tabIdsUserDoesNotHavePermissionFor =
                GetTabIdsUserDoesNotHavePermissionFor(user.Permissions, false, customTabs);

            // Sysadmins skip the whole deny list here, but inactive tabs and tabs without ids are
            // still filtered out.
            return allTabs.Where(t => t.Id != null && t.IsActive &&
                                      (user.IsSysAdmin || !tabIdsUserDoesNotHavePermissionFor.Contains((Guid)t.Id)))
                .Select(t => t.Id);
        }

        /// <summary>
        /// Gets the IDs of all the active tabs the given user has permission to access.
        /// </summary>
        /// <param name="userId">The user ID of the user.</param>
        /// <returns>a collections of ids.  ids may be null if any of the active tabs do not have ids (which should never happen)</returns>
        public async Task<IEnumerable<Guid?>> GetActiveTabIds(string userId)
        {
            // Whitespace-only ids are rejected with the same ArgumentNullException as null.
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }
            var allTabs = await GetAllTabsForAdministrationView();

            var tabIdsUserDoesNotHavePermissionFor = await GetTabIdsUserDoesNotHavePermissionFor(userId);

            // Unlike the CreateUser overload, sysadmins are not exempted as a whole; only their
            // restricted custom tabs are lifted, so permission and feature rules still apply.
            return allTabs.Where(t => t.Id != null && t.IsActive && !tabIdsUserDoesNotHavePermissionFor.Contains((Guid)t.Id))
                          .Select(t => t.Id);
        }

        public async Task<IEnumerable<TabDefinition>> GetActiveTabs(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentNullException(nameof(userId));
            }

            var allTabs = await GetAllTabsForAdministrationView();

            var tabIdsUserDoesNotHavePermissionFor = await GetTabIdsUserDoesNotHavePermissionFor(userId);

            // The Select below runs lazily, so TranslateLabels executes when the caller
            // enumerates, after this setup has completed.
            await _labelTranslator.SetupTranslations();

            return allTabs.Where(t => t.Id != null &&
                                      t.IsActive &&
                                      !tabIdsUserDoesNotHavePermissionFor.Contains((Guid)t.Id))
                          .Select(t => new TabDefinition(t.Id.ToString(),
                                                         _labelTranslator.TranslateLabels(t.DisplayName),
                                                         t.CanBeToggled,
                                                         !t.IsSystem,
                                                         !t.IsSystem,
                                                         HasCounts((Guid)t.Id))
                          );
        }

        /// <summary>
        /// Reads the feature state once per call and reuses it for every tab's toggle flag and
        /// tooltip.
        /// </summary>
        public async Task<IEnumerable<IssueHubTabForAdministrationView>> GetAllTabsForAdministrationView()
        {
            var features = GetStateOfRelevantFeatures();

            var tabs = await _issueHubTabsRepository.GetAllTabs();

            // Must be awaited before TranslateLabels runs; the projection is lazy and translates
            // each display name and tooltip as the caller enumerates.
            await _labelTranslator.SetupTranslations();

            return tabs.Select(t => new IssueHubTabForAdministrationView(new IssueHubTab(t.Id,
                                                                           _labelTranslator.TranslateLabels(t.DisplayName),
                                                                           t.DisplayOrder,
                                                                           t.IsSystem,
                                                                           t.ModifiedBy,
                                                                           t.ModifiedDate,
                                                                           t.IsActive),
                                                        CanBeToggled(t.Id, features),
                                                        _labelTranslator.TranslateLabels(GetToolTip(t.Id, features))));
        }

        /// <summary>
        /// Any exception during validation or the write, such as an id that is not a GUID or a
        /// repository error, is reported as Failure.
        /// </summary>
        public async Task<ToggleInteractorResult> DisableTab(string id, string actingUser)
        {
            try
            {
                var validationResult = await ValidateDisableTabRequest(id);
                if (validationResult != ToggleInteractorResult.Pending)
                {
                    return validationResult;
                }
                return await SetTabState(id, false, actingUser);
            }
            catch
            {
                return ToggleInteractorResult.Failure;
            }
        }

        /// <summary>
        /// Same flow as DisableTab: validation returns Pending only when the change may proceed,
        /// and any exception becomes Failure.
        /// </summary>
        public async Task<ToggleInteractorResult> EnableTab(string id, string actingUser)
        {
            try
            {
                var validationResult = await ValidateEnableTabRequest(id);
                if (validationResult != ToggleInteractorResult.Pending)
                {
                    return validationResult;
                }
                return await SetTabState(id, true, actingUser);
            }
            catch
            {
                return ToggleInteractorResult.Failure;
            }
        }

        /// <summary>
        /// Only sysadmins may delete. A system tab is reported with TabNotFoundException, and the
        /// tab's sort is removed before the tab itself.
        /// </summary>
        public async Task DeleteTab(string user, Guid tabId)
        {
            if (!_licensing.IsUserSysAdmin(user))
            {
                throw new UnauthorizedAccessException();
            }

            var retrievedTab = await _issueHubTabsRepository.GetTabWithId(tabId.ToString());
            if (retrievedTab.IsSystem)
            {
                throw new TabNotFoundException();
            }

            await _issueHubSortsRepository.DeleteTabSortIfExists(tabId);
            await _issueHubTabsRepository.DeleteTab(user, tabId);
        }

        /// <summary>
        /// Only sysadmins may add. The limit counts active tabs, and the new tab takes one more
        /// than the current highest display order, so it is placed last.
        /// </summary>
        public async Task<NewTab> AddTab(string initiatingUser)
        {
            if (!_licensing.IsUserSysAdmin(initiatingUser))
            {
                throw new UnauthorizedAccessException();
            }

            if (await _issueHubTabsRepository.GetActiveTabCount() >= _maximumTabCount)
            {
                throw new Exception();
            }
            var newTabName = generateNewTabName();
            var highestDisplayOrder = (await _issueHubTabsRepository.GetHighestDisplayOrder()) + 1;
            return new NewTab(await _issueHubTabsRepository.AddTab(newTabName, highestDisplayOrder, initiatingUser), newTabName);
        }

        /// <summary>
        /// Cloning requires a sysadmin and is refused for the ids in _nonClonableTabs before the
        /// active-count limit is checked.
        /// </summary>
        public async Task<NewTab> CloneTab(string initiatingUser, Guid tabId)
        {
            if (!_licensing.IsUserSysAdmin(initiatingUser))
            {
                throw new UnauthorizedAccessException();
            }
            if (_nonClonableTabs.Contains(tabId))
            {
                throw new Exception("View cannot be cloned.");
            }
            if ((await _issueHubTabsRepository.GetActiveTabCount()) >= _maximumTabCount)
            {
                throw new Exception("View cannot be cloned.  Active view will exceed allowable limit.");
            }

            await _labelTranslator.SetupTranslations();
            // The clone is stored under the untranslated name, with placeholders intact; only the
            // name returned in NewTab is translated.
            var clonedTabName = await GetClonedTabName(tabId);
            var highestDisplayOrder = await _issueHubTabsRepository.GetHighestDisplayOrder() + 1;
            return new NewTab(await _issueHubTabsRepository.CloneTab(tabId, clonedTabName, highestDisplayOrder, initiatingUser), _labelTranslator.TranslateLabels(clonedTabName));
        }

        public async Task UpdateTabName(Guid tabId, string initiatingUser, string tabName)
        {
            // A blank name returns silently, even before the admin check, so unauthorized callers
            // get no exception in that case.
            if (string.IsNullOrWhiteSpace(tabName))
            {
                return;
            }
            if (!_licensing.IsUserSysAdmin(initiatingUser))
            {
                throw new UnauthorizedAccessException();
            }

            var tab = await _issueHubTabsRepository.GetTabWithId(tabId.ToString());
            // Renaming a system tab is a silent no-op rather than an error.
            if (tab.IsSystem)
            {
                return;
            }
            // Over-long names are cut rather than rejected, e.g. a 60-character name keeps its
            // first 50 characters.
            if (tabName.Length > _maximumTabNameLength)
            {
                tabName = tabName.Substring(0, _maximumTabNameLength);
            }
            await _issueHubTabsRepository.UpdateTab(tabId, tabName, initiatingUser);
        }

        public async Task<bool> IsCustomTab(Guid tabId)
        {
            // A tab counts as custom when it is not a system tab.
            var tab = await _issueHubTabsRepository.GetTabWithId(tabId.ToString());
            return !tab.IsSystem;
        }

        /// <summary>
        /// Returns the active, non-system tabs that have at least one restriction whose ItemID
        /// parses to their id; ItemIDs that do not parse are ignored.
        /// </summary>
        public async Task<IEnumerable<IssueHubTab>> GetActiveCustomTabRestrictions()
        {
            var tabs = await _issueHubTabsRepository.GetAllTabs();

            var activeCustomTabs = tabs.Where(a => a.IsActive && !a.IsSystem).ToList();
            var tabRestrictions = await _restrictionsRepository.GetRestrictionsByRestrictedEntityType(RestrictedEntityType.IssueHubTab);

            return activeCustomTabs.Where(t => tabRestrictions.Any(tr =>
            {
                if (Guid.TryParse(tr.ItemID, out Guid id))
                {
                    return id == t.Id;
                }
                else
                {
                    return false;
                }
            })).ToList();
        }

        public async Task UpdateTabsOrder(string userId, List<Guid> tabs)
        {
            // Each tab's display order is its position in the list, counted from 0; tabs left out
            // of the list keep their stored order. Each tab takes one repository call.
            foreach (var tab in tabs.Select((t, index) => new { TabId = t, DisplayOrder = index }))
            {
                await _issueHubTabsRepository.UpdateTabOrder(userId, tab.TabId, tab.DisplayOrder);
            }
        }

        /// <summary>
        /// The default tab is stored as an application parameter; the write is synchronous, so a
        /// completed task is returned.
        /// </summary>
        public Task UpdateDefaultTab(string userId, Guid defaultTabId)
        {
            _parameters.SetApplicationParameter(ApplicationParameter.DefaultIssueHubTab, defaultTabId.ToString(), userId);
            return Task.CompletedTask;
        }

        public async Task<string> GetTabNameById(Guid tabId)
        {
            await _labelTranslator.SetupTranslations();
            var tab = await _issueHubTabsRepository.GetTabWithId(tabId.ToString());

            return _labelTranslator.TranslateLabels(tab.DisplayName);
        }

        public async Task<PagedServiceLayerResponse<ExistingIssueHubView>> GetPaged(IssueHubViewFilter filter, IUserIds initiatingUser)
        {
            // Starts with empty data so that every early return, whether unauthorized, invalid or
            // failed, carries an empty list rather than null.
            var foundTabs = new PagedServiceLayerResponse<ExistingIssueHubView>()
                .SetData(new List<ExistingIssueHubView>().AsEnumerable());
            try
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.IssueHubEditTabDefinitions, initiatingUser))
                {
                    return foundTabs.AddInfo<Domain.Models.Unauthorized>("You are not authorized to view Issue Hub View Definitions");
                }

                var featureState = await _parameters.GetApplicationFeatureState();
                // Paging defaults come from the feature state's list size and are applied before
                // validation, so the validator sees the filled-in values.
                filter.SetDefaultPagingIfNeeded(featureState.ListSize);

                foundTabs.AddValidation(_filterValidator, filter);

                if (foundTabs.HasErrors)
                {
                    return foundTabs;
                }

                var IssueHubResponse = await _issueHubTabsRepository.GetPaged(filter);

                await _labelTranslator.SetupTranslations();

                // Translates each item's DisplayName by changing the item in place, then hands the
                // same items back.
                var translatedResponse = IssueHubResponse.Items.ToList().ConvertAll(t =>
                {
                    t.DisplayName = _labelTranslator.TranslateLabels(t.DisplayName);
                    return t;
                });

                return foundTabs.SetData(translatedResponse.AsEnumerable())
                    .AddPagingInformation(IssueHubResponse.TotalItems, filter);

            }
            catch (Exception exception)
            {
                // Any exception is converted into the response by HandleException instead of being
                // thrown to the caller.
                return foundTabs.HandleException<PagedServiceLayerResponse<ExistingIssueHubView>, IEnumerable<ExistingIssueHubView>>(exception);
            }
        }


        /// <summary>
        /// Limit on active tabs, shared by EnableTab, AddTab and CloneTab.
        /// </summary>
        private const int _maximumTabCount = 50;
        /// <summary>
        /// Tab ids that CloneTab refuses to copy.
        /// </summary>
        private readonly static Guid[] _nonClonableTabs = new[]
        {
            new Guid("1ab9e7c3-74ec-4eb8-a48a-eb0e40c834ef"),
            new Guid("28754330-2a5f-40e5-8bba-e139320b28c1"),
            new Guid("7022e281-e8a9-47cf-ac42-5259794e518f"),
            new Guid("7b9683a2-0159-42fb-8c58-684288c89b14"),
            new Guid("d060e078-3567-48fb-a6d1-9aea8ac78bb4")
        };
        /// <summary>
        /// Limit applied when renaming and when naming clones.
        /// </summary>
        private const int _maximumTabNameLength = 50;
        /// <summary>
        /// Suffix appended to a cloned tab's name; its 7 characters are reserved when the source
        /// name is truncated.
        /// </summary>
        private const string _appendedCloneIdentifier = " (copy)";
    }
}
