/*
 * Serves the issue hub's issue list: it pages open issues, counts open issues per tab, chooses the
 * sort to apply, and returns an issue's associated user-defined fields behind two authorization
 * checks. Date filters follow a fixed path before any query runs. Named ranges are first expanded
 * into start and end dates, and most of those bounds are then shifted from the user's time zone
 * into the system time zone. Query results go the other way, with most date columns shifted back
 * into the user's zone. Each repository query also gets the user id together with an admin flag
 * derived from license permission bits.
 */
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.IssueForm.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.IssueHub.Interfaces;
using Obverel.Domain.DataAccess.Repository.IssueSearch.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.IssueForm;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Domain.Business.IssueHub
{
    public class IssueHubIssueInteractor : IIssueHubIssueInteractor
    {
        /// <summary>
        /// Default sort used whenever neither the caller nor the tab supplies a usable one. Going
        /// by the constructor order in AdjustSortFallbacks, it sorts by SubmittedDate, not as a
        /// UDF, with both ids 0 and direction DESC.
        /// </summary>
        private static readonly IssueHubIssueSort _fallbackIssueHubIssueSort = new("SubmittedDate", false, 0, 0, "DESC");

        private readonly IIssueHubIssueSearchRepository _issueHubIssueSearchRepository;
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        private readonly IDateInteractor _dateInteractor;
        private readonly IUserInfoCaching _userInfoCaching;
        private readonly ITimeZoneRepository _timeZoneRepository;

        private readonly IIssueHubSortsRepository _issueHubSortsRepository;
        private readonly IIssueHubFiltersInteractor _issueHubFiltersInteractor;
        private readonly IIssueHubColumnSelectionsInteractor _issueHubColumnSelectionsInteractor;
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
        private readonly IIssueFormInteractor _issueFormInteractor;
        private readonly ILogger<IssueHubIssueInteractor> _logger;

        public IssueHubIssueInteractor(IIssueHubIssueSearchRepository issueHubIssueSearchRepository,
            IApplicationParameterInteractor applicationParameterInteractor, IDateInteractor dateInteractor,
            IUserInfoCaching userInfoCaching,
            ITimeZoneRepository timeZoneRepository,
            IIssueHubSortsRepository issueHubSortsRepository,
            IIssueHubFiltersInteractor issueHubFiltersInteractor, IIssueHubColumnSelectionsInteractor issueHubColumnSelectionsInteractor, IApplicationLicenseInteractor applicationLicenseInteractor, IClaimsAuthorizer claimsAuthorizer, IEntityClaimsAuthorizer entityClaimsAuthorizer, IIssueFormInteractor issueFormInteractor, ILogger<IssueHubIssueInteractor> logger)
        {
            // Every dependency is checked here, so a missing registration fails at construction
            // rather than on the first call that uses it.
            _issueHubIssueSearchRepository = issueHubIssueSearchRepository ?? throw new ArgumentNullException(nameof(issueHubIssueSearchRepository));
            _applicationParameterInteractor = applicationParameterInteractor ?? throw new ArgumentNullException(nameof(applicationParameterInteractor));
            _dateInteractor = dateInteractor ?? throw new ArgumentNullException(nameof(dateInteractor));
            _userInfoCaching = userInfoCaching ?? throw new ArgumentNullException(nameof(userInfoCaching));
            _timeZoneRepository = timeZoneRepository ?? throw new ArgumentNullException(nameof(timeZoneRepository));
            
            _issueHubSortsRepository = issueHubSortsRepository ?? throw new ArgumentNullException(nameof(issueHubSortsRepository));
            _issueHubFiltersInteractor = issueHubFiltersInteractor ?? throw new ArgumentNullException(nameof(issueHubFiltersInteractor));
            _issueHubColumnSelectionsInteractor = issueHubColumnSelectionsInteractor ??
                                                  throw new ArgumentNullException(nameof(issueHubColumnSelectionsInteractor));
            _applicationLicenseInteractor = applicationLicenseInteractor ?? throw new ArgumentNullException(nameof(applicationLicenseInteractor));
            _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            _entityClaimsAuthorizer = entityClaimsAuthorizer ?? throw new ArgumentNullException(nameof(entityClaimsAuthorizer));

            _issueFormInteractor = issueFormInteractor ?? throw new ArgumentNullException(nameof(issueFormInteractor));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Mutates each filter's date properties in place and returns the same list instance, so
        /// the caller's list is changed as well.
        /// </summary>
        private IList<IssueHubIssueFilter> AdjustFiltersAsNeeded(IList<IssueHubIssueFilter> filters, TimeZoneManager timeZoneManager)
        {
            foreach (var hubIssueFilter in filters)
                AdjustFilterAsNeeded(hubIssueFilter, timeZoneManager);

            return filters;
        }

        /// <summary>
        /// Range names must be expanded before the time zone shift, because AdjustTimeZones
        /// converts the Start and End values that AdjustDatesForRangeName has just written.
        /// </summary>
        private IssueHubIssueFilter AdjustFilterAsNeeded(IssueHubIssueFilter hubIssueFilter, TimeZoneManager timeZoneManager)
        {
            AdjustDatesForRangeName(hubIssueFilter ?? new IssueHubIssueFilter(), timeZoneManager);
            AdjustTimeZones(hubIssueFilter, timeZoneManager);
            return hubIssueFilter;
        }

        private void AdjustDatesForRangeName(IssueHubIssueFilter hubIssueFilter, TimeZoneManager timeZoneManager)
        {
            // Check for Custom. If so, ignore. If not, build the start and end date using the range name. Times are irrelevant
            //  as they are stripped out during SQL query building at the repository level.
            var today = _dateInteractor.GetToday();
            // The current instant is converted to the user's zone and cut to its date. This can
            // fall on a different calendar day than the value from GetToday. Only the
            // RequiredByDate and TargetDate ranges are built from it, and those two are also the
            // ones AdjustTimeZones leaves unshifted.
            var todayInUsersTimezone = timeZoneManager.ToUserTimeZone(_dateInteractor.GetNow()).Date;

            hubIssueFilter.ActivityDate = AdjustFilterDateRange(hubIssueFilter.ActivityDate, today);
            hubIssueFilter.RequiredByDate = AdjustFilterDateRange(hubIssueFilter.RequiredByDate, todayInUsersTimezone);

            hubIssueFilter.SubmittedDate = AdjustFilterDateRange(hubIssueFilter.SubmittedDate, today);
            hubIssueFilter.AssignedDate = AdjustFilterDateRange(hubIssueFilter.AssignedDate, today);
            hubIssueFilter.EnteredDate = AdjustFilterDateRange(hubIssueFilter.EnteredDate, today);
            hubIssueFilter.EscalateDate = AdjustFilterDateRange(hubIssueFilter.EscalateDate, today);
            hubIssueFilter.NextActionDate = AdjustFilterDateRange(hubIssueFilter.NextActionDate, today);
            hubIssueFilter.ReopenedDate = AdjustFilterDateRange(hubIssueFilter.ReopenedDate, today);
            hubIssueFilter.TargetDate = AdjustFilterDateRange(hubIssueFilter.TargetDate, todayInUsersTimezone);

            // UDFs. Loop through and apply the rename adjustment
            var datePairUdfs = hubIssueFilter.UdfFilters.Where(f => f.Value.UDFKeyId == (long)UdfType.Date && f.Value.DateFilter != null);
            // Only UDF filters whose key is the Date type and that carry a DateFilter are
            // expanded. The dictionary values are updated through their setter, and these UDF
            // dates are not time-zone shifted afterwards.
            foreach (var pair in datePairUdfs)
                pair.Value.DateFilter = AdjustFilterDateRange(pair.Value.DateFilter, today);
        }

        /// <summary>
        /// The filter must not be null, because RangeName is read directly. Either branch returns a
        /// new filter holding only Start and End, so the range name is dropped once it has been
        /// resolved. For example, RangeName "Custom" with Start on the 1st and End on the 5th comes
        /// back as just those two dates. Any other name is handed to the date interactor, which
        /// computes the bounds relative to the given day.
        /// </summary>
        private IssueHubDateFilter AdjustFilterDateRange(IssueHubDateFilter filter, DateTime today)
        {
            if (String.IsNullOrEmpty(filter.RangeName) || filter.RangeName == "Custom")
                return new IssueHubDateFilter { Start = filter.Start, End = filter.End };

            var dateRangeFromRangeName = _dateInteractor.GetRangeFromRangeName(filter.RangeName, today);

            return new IssueHubDateFilter { Start = dateRangeFromRangeName.StartDate, End = dateRangeFromRangeName.EndDate };
        }

        /// <summary>
        /// Seven date filters are moved into the system zone. RequiredByDate, TargetDate and the
        /// UDF date filters are deliberately left as plain dates.
        /// </summary>
        private void AdjustTimeZones(IssueHubIssueFilter hubIssueFilter, TimeZoneManager timezoneManager)
        {
            hubIssueFilter.ActivityDate = AdjustTimeZone(hubIssueFilter.ActivityDate, timezoneManager);
            hubIssueFilter.SubmittedDate = AdjustTimeZone(hubIssueFilter.SubmittedDate, timezoneManager);
            hubIssueFilter.AssignedDate = AdjustTimeZone(hubIssueFilter.AssignedDate, timezoneManager);
            hubIssueFilter.EnteredDate = AdjustTimeZone(hubIssueFilter.EnteredDate, timezoneManager);
            hubIssueFilter.EscalateDate = AdjustTimeZone(hubIssueFilter.EscalateDate, timezoneManager);
            hubIssueFilter.NextActionDate = AdjustTimeZone(hubIssueFilter.NextActionDate, timezoneManager);
            hubIssueFilter.ReopenedDate = AdjustTimeZone(hubIssueFilter.ReopenedDate, timezoneManager);
            
            // Do not adjust date range filters (here or UDF)
        }

        /// <summary>
        /// Both bounds go through the same conversion, and a new filter object is returned rather
        /// than the existing one being modified.
        /// </summary>
        private IssueHubDateFilter AdjustTimeZone(IssueHubDateFilter filter, TimeZoneManager timezoneManager)
        {
            return new IssueHubDateFilter { Start = timezoneManager.ToSystemTimeZone(filter.Start), End = timezoneManager.ToSystemTimeZone(filter.End) };
        }

        /// <summary>
        /// Resolves two zone names, the user's own and the application-wide system zone, and pairs
        /// them. The manager converts between these two zones in both directions.
        /// </summary>
        private async Task<TimeZoneManager> GetTimeZoneManagerForUser(string userId)
        {
            string userTimeZone = await GetTimeZoneNameForUser(userId);
            string systemTimeZone = await GetTimezoneNameForSystemTimeZone();
            return new TimeZoneManager(userTimeZone, systemTimeZone);
        }

        /// <summary>
        /// Projects new list items instead of modifying the repository's items. The same seven
        /// timestamp columns that are shifted on the filter side are moved into the user's zone
        /// here. RequiredByDate, TargetDate and every UDF value, including ValueDate, are copied
        /// unchanged.
        /// </summary>
        private IList<IssueHubIssueListItem> AdjustTimeZones(IEnumerable<IssueHubIssueListItem> issues, TimeZoneManager timeZoneManager)
        {
            return issues.Select(i => new IssueHubIssueListItem
            {
                IssueNumber = i.IssueNumber,
                Indicators = i.Indicators,
                Status = i.Status,

                SubmittedDate = timeZoneManager.ToUserTimeZone(i.SubmittedDate),
                SubmittedByName = i.SubmittedByName,
                OrganizationName = i.OrganizationName,

                AssignedToName = i.AssignedToName,
                NextActionName = i.NextActionName,

                Subject = i.Subject,
                Priority = i.Priority,
                Severity = i.Severity,
                IssueType = i.IssueType,
                ActivityDate = timeZoneManager.ToUserTimeZone(i.ActivityDate),
                SubStatusName = i.SubStatusName,

                RequiredByDate = i.RequiredByDate,

                LocationName = i.LocationName,
                EnteredByName = i.EnteredByName,
                Cause = i.Cause,
                Class = i.Class,
                ProjectTitle = i.ProjectTitle,
                QuickPickName = i.QuickPickName,
                SubmissionMethod = i.SubmissionMethod,
                IssueSubType = i.IssueSubType,
                IssueSubType2 = i.IssueSubType2,
                IssueSubType3 = i.IssueSubType3,
                IssueSubType4 = i.IssueSubType4,
                SpecialFunction1 = i.SpecialFunction1,
                SpecialFunction2 = i.SpecialFunction2,
                SpecialFunction3 = i.SpecialFunction3,
                SpecialFunction4 = i.SpecialFunction4,
                SpecialFunction5 = i.SpecialFunction5,
                AssignedDate = timeZoneManager.ToUserTimeZone(i.AssignedDate),
                EnteredDate = timeZoneManager.ToUserTimeZone(i.EnteredDate),
                EscalateDate = timeZoneManager.ToUserTimeZone(i.EscalateDate),
                Hours = i.Hours,
                NextActionByDate = timeZoneManager.ToUserTimeZone(i.NextActionByDate),
                ReopenedBy = i.ReopenedBy,
                ReopenedDate = timeZoneManager.ToUserTimeZone(i.ReopenedDate),
                TargetDate = i.TargetDate,
                AssetName = i.AssetName,
                ResponsibleDepartment =  i.ResponsibleDepartment,
                IssueUdfData = i.IssueUdfData.Select(x => new IssueUdfData
                {
                    UDFieldsID = x.UDFieldsID,
                    UDFKeyID = x.UDFKeyID,
                    ValueString = x.ValueString,
                    ValueDate = x.ValueDate,
                    ValueDecimal = x.ValueDecimal,
                    ValueList = x.ValueList,
                    ValueListString = x.ValueListString,
                    ValueNumber = x.ValueNumber,
                    ValueYesNo = x.ValueYesNo,
                    ValueMultiSelect = x.ValueMultiSelect,
                    ReferenceNbr = x.ReferenceNbr

                }).ToList()
            }).ToList();
        }

        private async Task<string> GetTimeZoneNameForUser(string currentLoggedInUser)
        {
            // The cached user must be a BaseUser, otherwise the cast below throws
            // InvalidCastException. Its TimeZone is a numeric id that is resolved to a name
            // through the repository.
            var user = await _userInfoCaching.GetById(currentLoggedInUser);
            var timezoneId = ((BaseUser)user).TimeZone;

            return await GetTimeZoneNameFromId(timezoneId);
        }

        private Task<string> GetTimezoneNameForSystemTimeZone()
        {
            // The system zone id comes from the TimeZoneID application parameter, falling back to
            // the default passed here when the parameter is absent.
            var timezoneId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("TimeZoneID", 26, false);
            return GetTimeZoneNameFromId(timezoneId);
        }

        private async Task<string> GetTimeZoneNameFromId(int timezoneId)
        {
            // Both the user zone and the system zone are resolved through this lookup, and the
            // zone name string is read from the returned entry.
            var timezoneEntry = await _timeZoneRepository.FindAsync(timezoneId);
            return timezoneEntry.TimeZone;
        }

        public async Task<Paged<IssueHubIssueListItem>> GetIssuesAdjustingFiltersForUsersTimeZone(
            Guid tabId,
            int itemsPerPage,
            int pageNumber,
            IssueHubIssueSort issueSort,
            IList<IssueHubIssueFilter> filters,
            string requestingUserId)
        {
            // Step 0: Need the user's timezone, for two reasons:
            //          1) if any filters have specific dates (not date range names), then need to have the "start of 
            //             day" and "end of day" times reflect the *user's* timezone, UNLESS it is a date only UDF, in which case
            //             the date "sticks" and is not adjusted for timezone.
            //          2) All data returned from the service needs to have its dates adjusted to be in the *user's* timezone,
            //             UNLESS it is a date only UDF, in which case the date is returned unadjusted.
            //             This includes the following:
            //               a) SubmittedDate[List] / ActivityDate[List]/ EnteredDate[List] / EscalateDate[List] / AssignedDate[List] / 
            //                 NextActionByDate[List] / ReopenedDate[List] / DateStamp[List] / YesNo[List]
            //               b) SubmittedDate / ActivityDate/ EnteredDate / EscalateDate / AssignedDate / 
            //                 NextActionByDate / ReopenedDate / DateStamp / YesNo
            //               c) Any DateTime / Date fields on Udfs (which are not sorted)
            var timeZoneManager = await GetTimeZoneManagerForUser(requestingUserId);
            // Filters are expanded and shifted into the system zone before the repository builds
            // its query, since the repository only understands system-zone bounds.
            filters = AdjustFiltersAsNeeded(filters, timeZoneManager);

            // The tab's columns are materialized once and passed to the search, which uses them
            // together with the sort and filters.
            var tabColumns = (await _issueHubColumnSelectionsInteractor.GetIssueHubColumnsForSelectedTab(tabId)).ToList();
            // The caller's id is passed along with the admin flag, and the repository uses this
            // pair to scope the results for that user.
            var paged = await _issueHubIssueSearchRepository.GetAllOpenIssues(itemsPerPage,
                pageNumber, issueSort, tabColumns, filters, (requestingUserId, IsUserAnAdmin(requestingUserId)));

            // Only the page items are converted. TotalItems is taken unchanged from the repository
            // result below.
            var issueHubIssueListItems = AdjustTimeZones(paged.Items, timeZoneManager);

            return new Paged<IssueHubIssueListItem>(paged.TotalItems, issueHubIssueListItems);
        }

        public async Task<IEnumerable<(Guid tabId, int issueCount)>> GetOpenIssuesCountsAdjustingFilterForUsersTimeZone(IEnumerable<Guid> tabIds, string requestingUserId)
        {
            // Collects one entry per tab, holding its id, visible columns and a single-element
            // filter array. The repository then counts all tabs in one call instead of one call
            // per tab.
            var loopVariableCapture = new List<(Guid id, IEnumerable<IssueHubColumnSelection> hubColumnSelections, IEnumerable<IssueHubIssueFilter> filters)>();
            foreach (var currentTabId in tabIds)
            {
                var baseFilter = await _issueHubFiltersInteractor.GetBaseFilterForTab(currentTabId);
                var issueHubColumnSelections = await _issueHubColumnSelectionsInteractor.GetIssueHubColumnSelectionsForTabVisibleToUser(currentTabId, requestingUserId);
                var hubColumnSelections = issueHubColumnSelections.ToList();
                // The time zone manager is built for each tab in turn. Each tab's base filter then
                // gets the same range expansion and zone shift as the paged list query, so the
                // counts match what the list would show.
                var timeZoneManager = await GetTimeZoneManagerForUser(requestingUserId);
                baseFilter = AdjustFilterAsNeeded(baseFilter, timeZoneManager);
                loopVariableCapture.Add((currentTabId, hubColumnSelections, new[] { baseFilter }));
            }

            var filterOpenIssuesCountResult = await _issueHubIssueSearchRepository.GetOpenIssuesCounts((requestingUserId, IsUserAnAdmin(requestingUserId)), loopVariableCapture);
            return filterOpenIssuesCountResult;
        }

        public async Task<IssueHubIssueSort> NormalizeSort(Guid tabId, IssueHubIssueSort issueSort)
        {
            // A sort the caller actually applied has only its null members filled from the
            // fallback. Otherwise the tab's stored sort is used, or the fallback when the tab has
            // none.
            var sortToUse = IsSortApplied(issueSort) ? AdjustSortFallbacks(issueSort) : await GetBaseTabSort(tabId);
            return sortToUse;
        }

        public async Task<ServiceLayerResponse<IEnumerable<ViewIssueFormField>>> GetAssociatedIssueFieldsForIssue(int issueIid, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<IEnumerable<ViewIssueFormField>>();
            try
            {
                // The entity-level view check runs first and takes the issue id as a string. If it
                // fails, the response carries an Unauthorized message and no data, and the second
                // check is skipped.
                if (!await _entityClaimsAuthorizer.Authorize(EntityType.Issue, EntityClaim.View, issueIid.ToString(), initiatingUser))
                    return response.AddInfo<Unauthorized>("User not authorized to view this issue.");
            
                // Even with view rights on the issue, the separate CanViewIssueUDFs claim is
                // required before any user-defined field is read.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CanViewIssueUDFs, initiatingUser))
                    return response.AddInfo<Unauthorized>("User not authorized to view issue user defined fields.");

                // Only the Issue-type UDF fields are requested. Just the Data of that response is
                // copied into this response, so any info messages it holds are not carried over.
                var udfResponse = await _issueFormInteractor.GetIssueUdfFieldsByType(issueIid, UdfType.Issue, initiatingUser);
                return response.SetData(udfResponse.Data);
            }
            catch (Exception exception)
            {
                // Any exception from the authorizers or the form interactor is logged with the
                // issue id and turned into an Error message instead of being rethrown.
                _logger.Error("A problem occurred while attempting to retrieve associated issue fields for issue {IssueIid}.", exception, issueIid);
                return response.AddInfo<Error>($"A problem occurred while attempting to retrieve associated issue fields for issue {issueIid}.");
            }
        }

        /// <summary>
        /// Each member that is null is taken from the fallback sort. NormalizeSort only calls this
        /// after IsSortApplied has confirmed the sort is non-null.
        /// </summary>
        private static IssueHubIssueSort AdjustSortFallbacks(IssueHubIssueSort issueSort) =>
            new(
                issueSort?.SortField ?? _fallbackIssueHubIssueSort.SortField,
                issueSort?.IsSortFieldUdf ?? _fallbackIssueHubIssueSort.IsSortFieldUdf,
                issueSort?.SortFieldId ?? _fallbackIssueHubIssueSort.SortFieldId,
                issueSort?.SortUdfKey ?? _fallbackIssueHubIssueSort.SortUdfKey,
                issueSort?.SortDirection ?? _fallbackIssueHubIssueSort.SortDirection);

        /// <summary>
        /// A UDF sort counts as applied only when its SortFieldId is positive, and a column sort
        /// only when SortField has non-whitespace text. For example, IsSortFieldUdf true with
        /// SortFieldId 0 returns false, and the tab's sort is used instead.
        /// </summary>
        private static bool IsSortApplied(IssueHubIssueSort issueSort)
        {
            if (issueSort == null)
                return false;

            return issueSort.IsSortFieldUdf
                ? issueSort.SortFieldId > 0
                : !string.IsNullOrWhiteSpace(issueSort?.SortField);
        }

        public async Task<IssueHubIssueSort> GetBaseTabSort(Guid tabId)
        {
            var sortFromRepository = await _issueHubSortsRepository.GetSortForTab(tabId);
            // A tab with no stored sort gets the fallback sort.
            return sortFromRepository != null ? ConvertTabSort(sortFromRepository) : _fallbackIssueHubIssueSort;
        }

        /// <summary>
        /// A UDF tab sort keeps the fallback's SortField value and identifies the column through
        /// UdfOrColumnId and UdfKeyId. A column sort uses the stored column name.
        /// </summary>
        private static IssueHubIssueSort ConvertTabSort(IssueHubSort repositorySort) =>
            new(
                repositorySort.IsUdf
                    ? _fallbackIssueHubIssueSort.SortField // Hard coding the Issue UI SortField mapping that is based on fields being sorted (verses udf column being sorted via the udf keyword)
                    : repositorySort.ColumnName, 
                repositorySort.IsUdf,
                repositorySort.UdfOrColumnId,
                repositorySort.UdfKeyId,
                repositorySort.SortDirection);

        private bool IsUserAnAdmin(string requestingUserId)
        {
            // 4608 = (AppUsrPerms.ApplyPropertyValue + AppUsrPerms.AllDepartments)
            //  -> These parameters have no real value to our app, so we use them for administrative purposes.
            var currentUserPermissions = _applicationLicenseInteractor.GetApplicationUserPermissionsForUserID(requestingUserId);
            // Any bit of the mask being set is enough. For example, permissions of 512 give 512 &
            // 4608 = 512, which is non-zero, so the user is treated as an admin, while 1024 gives
            // 0, so the user is not.
            return ((long)currentUserPermissions.Permissions & 4608) != 0;
        }
    }
}
