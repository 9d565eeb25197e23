/*
 * Backs the admin auditing screens: the search page model, a paged audit search, and an Excel
 * export. The search and the export first check the ViewAdminAuditing claim and return an
 * Unauthorized info when it fails. They then resolve the caller's time zone name in two lookups,
 * user record then time zone repository, and convert each AuditDate from UTC into that zone. Any
 * exception inside these two methods is logged and returned as a Failure info rather than thrown.
 * The private nested model shapes export rows with display names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.AdminAuditing.Interfaces;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.AdminAuditing.Interfaces;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AdminAuditing;
using Obverel.Domain.Models.Authorization;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.AdminAuditing
{
    public class AdminAuditingInteractor : IAdminAuditingInteractor
    {
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly ITimeZoneRepository _timeZoneRepository;
        private readonly IUserRepository _userRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IAdminAuditingRepository _adminAuditingRepository;
        private readonly IExcelExporter _excelExporter;
        private readonly ILogger<AdminAuditingInteractor> _logger;

        public AdminAuditingInteractor(IApplicationParameterInteractor applicationParameterInteractor, ITimeZoneRepository timeZoneRepository, IUserRepository userRepository, IClaimsAuthorizer claimsAuthorizer, IAdminAuditingRepository adminAuditingRepository, IExcelExporter excelExporter, ILogger<AdminAuditingInteractor> logger)
        {
            _applicationParameterInteractor = applicationParameterInteractor;
            _timeZoneRepository = timeZoneRepository;
            _userRepository = userRepository;
            _claimsAuthorizer = claimsAuthorizer;
            _adminAuditingRepository = adminAuditingRepository;
            _excelExporter = excelExporter;
            _logger = logger;
        }

        private async Task<IEnumerable<AreaPresentationName>> GetProductAreaDropDownValuesAsync()
        {
            return await _adminAuditingRepository.SearchAreaPresentationNames(new AreaPresentationFilter
            {
                Sort = AreaPresentationSortOptions.PresentationName
            });
        }

        /// <summary>
        /// GetSearchPageModelAsync calls this without an argument, so the filter's TableId is null
        /// there.
        /// </summary>
        private async Task<IEnumerable<FieldPresentationName>> GetProductFieldsDropDownValuesAsync(int? tableId = null)
        {
            return await _adminAuditingRepository.SearchFieldPresentationNames(new FieldPresentationFilter
            {
                TableId = tableId
            });
        }

        private async Task<IEnumerable<ChangeType>> GetChangeTypeDropDownValuesAsync()
        {
            return await _adminAuditingRepository.GetChangeTypes();
        }

        /// <summary>
        /// Reads the TimeZone id from the user record, then looks up its name. A failure in either
        /// lookup surfaces through the public callers' catch blocks as a Failure response.
        /// </summary>
        private async Task<string> GetTimeZoneNameForUser(string currentLoggedInUser)
        {
            var user = await _userRepository.GetById(currentLoggedInUser);

            var timeZoneId = user.TimeZone;

            var timeZoneName = await GetTimeZoneNameFromId(timeZoneId);

            return timeZoneName;
        }

        private async Task<string> GetTimeZoneNameFromId(int timezoneId)
        {
            var timeZone = await _timeZoneRepository.FindAsync(timezoneId);

            return timeZone.TimeZone;
        }

        /// <summary>
        /// The authorization call sits inside the try, so an exception from the authorizer also
        /// ends as a Failure response.
        /// </summary>
        public async Task<ServiceLayerResponse<byte[]>> GetAdminAuditExportDataAsync(AuditFilter filter, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<byte[]>();
            try
            {
                var userAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewAdminAuditing, initiatingUser);

                if (!userAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to export Admin Auditing information.");
                }

                var userTimeZone = await GetTimeZoneNameForUser(initiatingUser.Id);

                // Unlike the table search, no default paging is applied here; the filter goes to
                // SearchAudits exactly as received. Each record is copied into the private model
                // with its date converted.
                var data = (await _adminAuditingRepository.SearchAudits(filter)).Items.Select(r => new AdminAuditingSearchResultsModel()
                {
                    ActionPerformed = r.ActionPerformed,
                    AreaChanged = r.AreaChanged,
                    AuditDate = r.AuditDate.ConvertFromTimeZone("UTC", userTimeZone),
                    InitiatingUser = r.InitiatingUser,
                    RowKey = r.RowKey,
                    ItemChanged = r.ItemChanged,
                    OldValue = r.OldValue,
                    NewValue = r.NewValue,
                    InitiatingUserName = r.InitiatingUserName
                }).ToList();

                return response.SetData(_excelExporter.GetExportFileContents(data, true));
            }
            catch (Exception ex)
            {
                // The same message is logged and returned, so the caller sees no exception
                // details.
                _logger.Error("An error occurred while retrieving Admin Auditing information.", ex);
                return response.AddInfo<Failure>("An error occurred while retrieving Admin Auditing information.");
            }
        }

        /// <summary>
        /// Has no authorization check and no try/catch, so repository exceptions propagate to the
        /// caller. The three dropdown queries run one after another, not concurrently.
        /// </summary>
        public async Task<AdminAuditingSearchPage> GetSearchPageModelAsync()
        {
            var model = new AdminAuditingSearchPage
            {
                AreaDropDownValues = await GetProductAreaDropDownValuesAsync(),
                ChangeTypeDropDownValues = await GetChangeTypeDropDownValuesAsync(),
                FieldPresentationNameMappings = await GetProductFieldsDropDownValuesAsync()
            };

            // "dd-mmm-yyyy" is used when the DateFormat application parameter has no value.
            model.DateFormat = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString("DateFormat", "dd-mmm-yyyy", false);

            return model;
        }

        public async Task<PagedServiceLayerResponse<AuditRecord>> GetSearchPageTableModelAsync(AuditFilter filter, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<AuditRecord>();
            try
            {
                var userAuthorized = await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewAdminAuditing, initiatingUser);

                if (!userAuthorized)
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to search Admin Auditing information.");
                }

                // The PageListSize application parameter, or 0 when it is missing, is handed to
                // SetDefaultPagingIfNeeded before the search runs.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize", 0, false));

                var userTimeZone = await GetTimeZoneNameForUser(initiatingUser.Id);

                var results = await _adminAuditingRepository.SearchAudits(filter);

                // Paging information uses the repository's TotalItems rather than the page length.
                // For example, 250 matches shown 25 per page still report 250.
                return response.SetData(results.Items.Select(i =>
                {
                    // Overwrites AuditDate on the repository's own records instead of copying
                    // them.
                    i.AuditDate = i.AuditDate.ConvertFromTimeZone("UTC", userTimeZone);
                    return i;
                }).ToList()).AddPagingInformation(results.TotalItems, filter);
            }
            catch (Exception ex)
            {
                _logger.Error("An error occurred while retrieving Admin Auditing information.", ex);
                return response.AddInfo<Failure>("An error occurred while retrieving Admin Auditing information.");
            }
        }

        /// <summary>
        /// Only used for export rows. The DisplayName attributes give readable column titles such
        /// as "Audit Date" in place of the property names.
        /// </summary>
        private class AdminAuditingSearchResultsModel
        {
            [DisplayName("Audit Date")]
            public DateTime AuditDate { get; set; }

            [DisplayName("Area Changed")]
            public string AreaChanged { get; set; }

            [DisplayName("Item Changed")]
            public string ItemChanged { get; set; }

            [DisplayName("Action Performed")]
            public string ActionPerformed { get; set; }

            [DisplayName("Row Key")]
            public string RowKey { get; set; }

            [DisplayName("Old Value")]
            public string OldValue { get; set; }

            [DisplayName("New Value")]
            public string NewValue { get; set; }

            [DisplayName("Initiating UserID")]
            public string InitiatingUser { get; set; }

            [DisplayName("Initiating User Name")]
            public string InitiatingUserName { get; set; }
        }
    }
}
