/*
 * Serves the report writer's lookups, all wrapped in ServiceLayerResponse. These cover report
 * sharing lists, query views, fields and filter conditions, field formats and report-name
 * uniqueness. Most public methods first read the caller's permission flags from the license
 * interactor or the claims authorizer, then call the report writer repository. Refusals come back
 * as Unauthorized or NotFound info, and exceptions are logged and turned into Failure info, so a
 * caller gets a response in place of a thrown error. Sharing checks also ask the user repository
 * for the caller's groups, and GetGroupedFieldsComboValues builds on GetQueryFieldsComboValues, so
 * it inherits that method's permission rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.ReportWriter.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Business.ReportWriter.Interfaces;
using Obverel.Domain.DataAccess.Models.Reports;
using Obverel.Domain.Models.ReportWriter;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;

namespace Obverel.Domain.Business.ReportWriter
{
    public class ReportWriterInteractor : IReportWriterInteractor
    {
        private readonly IReportWriterRepository _reportWriterRepository;
        private readonly IApplicationLicenseInteractor _licenseInteractor;
        private readonly IUserRepository _userRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly ILogger<ReportWriterInteractor> _logger;

        /// <summary>
        /// Each dependency is required; a null argument throws ArgumentNullException here rather
        /// than failing later inside a request.
        /// </summary>
        public ReportWriterInteractor(
            IReportWriterRepository reportWriterRepository,
            IApplicationLicenseInteractor licenseInteractor,
            IUserRepository userRepository,
            IClaimsAuthorizer claimsAuthorizer,
            ILogger<ReportWriterInteractor> logger)
        {
            _reportWriterRepository = reportWriterRepository ?? throw new ArgumentNullException(nameof(reportWriterRepository));
            _licenseInteractor = licenseInteractor ?? throw new ArgumentNullException(nameof(licenseInteractor));
            _userRepository = userRepository ?? throw new ArgumentNullException(nameof(userRepository));
            _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Returns the sharing list only to a caller who holds ExecQueriesAndReports and can also
        /// see the report. That means an administrator, a read-only administrator, the creator, or
        /// someone covered by the list directly, by an Everyone entry or through a group. Callers
        /// without the flag get Unauthorized; callers with it but no access get NotFound, so the
        /// report's existence is not confirmed to them.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ReportWriterSharedWith>>> GetReportSharedWith(int reportId, string initiatingUserId)
        {
            var response = new ServiceLayerResponse<IEnumerable<ReportWriterSharedWith>>();
            try
            {
                var permissions = _licenseInteractor.GetApplicationUserPermissionsForUserID(initiatingUserId);
                var userIsAuthorized = (permissions.Permissions & Permission.ExecQueriesAndReports) != 0;
                var isUserAdmin = (permissions.Permissions & Permission.Administrator) != 0;
                var isUserReadOnlyAdmin = (permissions.Permissions & Permission.ReadOnlyAdministrator) != 0;

                if (userIsAuthorized)
                {
                    var sharedWithList = (await _reportWriterRepository.GetReportSharedWith(reportId)).ToList();
                    var createdByUserId = await _reportWriterRepository.GetReportCreatedByUserId(reportId);

                    // The cheap in-memory checks run first; the user-groups query only runs when
                    // none of them grants access.
                    var initiatingUserIsCreator = isUserAdmin || isUserReadOnlyAdmin || DoesMatchCreatedByUserId(initiatingUserId, createdByUserId)
                        || SharedWithListIndicatesEveryone(sharedWithList)
                        || SharedWithListContainsUserId(sharedWithList, initiatingUserId);

                    if (!initiatingUserIsCreator)
                    {
                        initiatingUserIsCreator = await SharedWithListContainsGroupForUser(sharedWithList, initiatingUserId);
                    }

                    // A caller who is not the creator but reached this point through admin rights
                    // or sharing still gets the list; the variable covers every access route, not
                    // just authorship.
                    return initiatingUserIsCreator
                        ? response.SetData(sharedWithList)
                        : response.AddInfo<NotFound>("Report not found");
                }

                return response.AddInfo<Unauthorized>("You do not have permission to view report sharing info");
            }
            catch (Exception e)
            {
                // Swallowing the exception lets control fall through to the generic Failure below,
                // so the exception text is only logged, never returned.
                _logger.Error(e.Message, e);
            }

            return new ServiceLayerResponse<IEnumerable<ReportWriterSharedWith>>()
                .AddInfo<Failure>("Something went wrong.");
        }

        /// <summary>
        /// Creator match ignores case, so "ABC" and "abc" count as the same user id.
        /// </summary>
        private static bool DoesMatchCreatedByUserId(string initiatingUserId, string createdBy)
        {
            return createdBy.Equals(initiatingUserId, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// True only when every entry has no id and the display name "--Everyone--" in any case.
        /// All returns true on an empty sequence, so a report with no sharing entries also passes
        /// this test.
        /// </summary>
        private static bool SharedWithListIndicatesEveryone(IEnumerable<ReportWriterSharedWith> sharedWith)
        {
            return sharedWith.All(sw => sw.UserOrGroupId == null &&
                                        sw.DisplayName.Equals("--Everyone--",
                                            StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Direct sharing: any entry whose id equals the user id ignoring case; string.Equals
        /// tolerates null ids on either side.
        /// </summary>
        private static bool SharedWithListContainsUserId(IEnumerable<ReportWriterSharedWith> sharedWith, string userId)
        {
            return sharedWith.Any(sw =>
                string.Equals(sw.UserOrGroupId, userId, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Group sharing: fetches the user's groups once, then looks for any entry whose id equals
        /// one of those group ids. That comparison uses default Equals, so unlike the user-id check
        /// it is case-sensitive for strings.
        /// </summary>
        private async Task<bool> SharedWithListContainsGroupForUser(IEnumerable<ReportWriterSharedWith> sharedWith, string userId)
        {
            var usersGroups = (await _userRepository.GetUsersGroups(userId)).ToList();

            return sharedWith.Any(sw => usersGroups.Any(ug => ug.GroupID.Equals(sw.UserOrGroupId)));
        }

        private bool IsUserAtLeastReadOnlyAdmin(string userId)
        {
            return _licenseInteractor.DoesUserHavePermission(userId, UserPermissions.Administrator) ||
                   _licenseInteractor.DoesUserHavePermission(userId, UserPermissions.ReadOnlyAdministrator);
        }
        /// <summary>
        /// Needs the ExecQueriesAndReports flag; fieldId may be null and is passed through
        /// unchanged. A null repository result becomes null data rather than an empty list.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<QueryFieldFilterConditionsCombo>>> GetQueryFieldFilterConditionsComboValues(int viewId, int? fieldId, string initiatingUserId)
        {
            var response = new ServiceLayerResponse<IEnumerable<QueryFieldFilterConditionsCombo>>();

            try
            {
                var permissions = _licenseInteractor.GetApplicationUserPermissionsForUserID(initiatingUserId);

                if (!permissions.Permissions.HasFlag(Permission.ExecQueriesAndReports))
                    return response.AddInfo<Unauthorized>("You do not have permission to retrieve query field info");

                var conditions = (await _reportWriterRepository.GetQueryFieldFilterConditionsComboAsync(viewId, fieldId))?.ToList();

                return response.SetData(conditions);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                return response.AddInfo<Failure>(e.Message);
            }
        }


        /// <summary>
        /// No permission rejects this call; the Administrator and ReportWriterAdmin flags are only
        /// handed to the repository, which decides which views to return.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ComboOption<int, string>>>> GetQueryViewsComboValues(string initiatingUserId)
        {
            var response = new ServiceLayerResponse<IEnumerable<ComboOption<int, string>>>();
            try
            {
                var permissions = _licenseInteractor.GetApplicationUserPermissionsForUserID(initiatingUserId);
                bool isUserAdmin = permissions.Permissions.HasFlag(Permission.Administrator);
                bool isUserWriter = permissions.Permissions.HasFlag(Permission.ReportWriterAdmin);
                var queryViews = (await _reportWriterRepository.GetQueryViewsComboAsync(isUserAdmin, isUserWriter))?.ToList();

                return response.SetData(queryViews);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                return response.AddInfo<Failure>(e.Message);
            }
        }

        /// <summary>
        /// Takes no user and checks no permission; the field type string goes straight to the
        /// repository.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ComboOption<int, string>>>> GetFormatComboOptions(string fieldType)
        {
            var response = new ServiceLayerResponse<IEnumerable<ComboOption<int, string>>>();
            try
            {

                var queryFormats = (await _reportWriterRepository.GetFormatComboOptions(fieldType))?.ToList();
                return response.SetData(queryFormats);

            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                return response.AddInfo<Failure>(e.Message);
            }
        }

        /// <summary>
        /// Views listed here are refused outright unless the caller holds ReportWriterAdmin, before
        /// any repository call.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<SelectableComboOption<int, string>>>> GetQueryFieldsComboValues(int viewId, string delimitedSelectedValues, string initiatingUserId)
        {
            int[] columnViews = { 6800, 6900 };

            var response = new ServiceLayerResponse<IEnumerable<SelectableComboOption<int, string>>>();
            try
            {
                var permissions = _licenseInteractor.GetApplicationUserPermissionsForUserID(initiatingUserId);
                bool isUserAdmin = permissions.Permissions.HasFlag(Permission.ReportWriterAdmin);
                if (columnViews.Contains(viewId) && !isUserAdmin)
                {
                    return response.AddInfo<Unauthorized>("You do not have permission to retrieve fields for this data set.");
                }

                // Any of system administrator, Administrator, ScreenAdd or ReadOnlyAdministrator
                // sets this flag, which is passed to the repository with the view and the
                // selected-values string.
                bool isUserAdminOrHdAdmin = permissions.IsSystemAdministrator
                    || permissions.Permissions.HasFlag(Permission.Administrator)
                    || permissions.Permissions.HasFlag(Permission.ScreenAdd)
                    || permissions.Permissions.HasFlag(Permission.ReadOnlyAdministrator);


                var queryFields = (await _reportWriterRepository.GetQueryFieldsComboAsync(viewId, delimitedSelectedValues, isUserAdminOrHdAdmin))?.ToList();
                return response.SetData(queryFields);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                return response.AddInfo<Failure>(e.Message);
            }
        }

        /// <summary>
        /// Reorders the selected fields so the group fields come first in the order given. For
        /// example, with fields 3, 7 and 5 selected and groups "5,3", the result is 5 and 3 with
        /// IsSelected true, then 7 with IsSelected false.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<SelectableComboOption<int, string>>>> GetGroupedFieldsComboValues(int viewId, string delimitedSelectedValues,
            string delimitedSelectedGroupValues, string initiatingUserId)
        {
            // Parses the comma list, dropping empty pieces, non-numbers and zeros: "3,abc,0,5"
            // gives [3, 5]; a null string gives an empty list.
            var selectedGroupValues = delimitedSelectedGroupValues?.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(t => int.TryParse(t, out int value) ? value : 0)
                .Where(t => t != 0)
                .ToList() ?? Enumerable.Empty<int>().ToList();

            // Reuses the field lookup, so the same view restriction and permission flags apply
            // here.
            var response = await GetQueryFieldsComboValues(viewId, delimitedSelectedValues, initiatingUserId);

            // Maps each group id to its position, e.g. [5, 3] becomes {5:0, 3:1}; ids not in the
            // map sort last with int.MaxValue.
            var orderedIds = Enumerable.Range(0, selectedGroupValues.Count)
                .ToDictionary(e => selectedGroupValues[e], e => e);

            // Only options already marked selected are kept; IsSelected is then rewritten to mean
            // "is a group field". OrderBy is stable, so non-group fields keep the repository's
            // order. The query is deferred and runs when the data is enumerated.
            var data = response.Data.Where(o => o.IsSelected).OrderBy(o => orderedIds.TryGetValue(o.ComboId, out int order) ? order : int.MaxValue).Select(d => new SelectableComboOption<int, string>()
                {ComboId = d.ComboId, ComboValue = d.ComboValue, IsSelected = selectedGroupValues.Contains(d.ComboId)});

            return response.SetData(data);
        }

        /// <summary>
        /// The claims check runs before the try, so an exception from the authorizer is not
        /// converted into a Failure response by this method.
        /// </summary>
        public async Task<ServiceLayerResponse<bool>> DoesOtherReportExistWithSameName(string name, int? reportId,
            IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();
            if (await _claimsAuthorizer.Authorize(AuthorizationClaim.ReportWriterViewReports, initiatingUser))
            {
                try
                {
                    // Looks up reports whose name matches exactly, using a single-value string
                    // filter.
                    var reportFilter = new ReportFilter()
                    {
                        Name = new StringFilter()
                            {Type = StringMatchType.ExactMatch, Values = new List<string>() {name}}
                    };
                    var reports = await _reportWriterRepository.GetReports(reportFilter);

                    // No duplicate when there are no matches, or exactly one match that is the
                    // report being saved. For example, when editing report 12 named "Sales", a
                    // lone match with id 12 gives false, while a match with id 15 gives true.
                    if (reports.TotalItems == 0 || (reports.TotalItems == 1 && reports.Items.All(r => r.ReportId == reportId)))
                        return response.SetData(false);

                    return response.SetData(true);
                }
                catch (Exception e)
                {
                    _logger.Error("A problem occurred while retrieving reports.", e);
                    return response.AddInfo<Failure>("A problem occurred while retrieving reports.");
                }
            }

            return response.AddInfo<Unauthorized>("User is not authorized to view reports.");
        }

        /// <summary>
        /// A null, empty or whitespace field list returns a Warning without touching the
        /// repository; otherwise the delimited string is passed on unparsed.
        /// </summary>
        public async Task<ServiceLayerResponse<IEnumerable<ReportWriterFormat>>> GetReportFieldFormats(string delimitedSelectedFields)
        {
            var response = new ServiceLayerResponse<IEnumerable<ReportWriterFormat>>();
            try
            {
                if (string.IsNullOrWhiteSpace(delimitedSelectedFields))
                    return response.AddInfo<Warning>("No selected fields were provided.");

                var formats = (await _reportWriterRepository.GetReportFieldFormats(delimitedSelectedFields))?.ToList();
                return response.SetData(formats);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                return response.AddInfo<Failure>(e.Message);
            }
        }
    }
}
