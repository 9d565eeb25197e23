/*
 * Serves read-only lookups of time zones stored in the data model, either one by TimeZoneID or all
 * of them ordered by it. Each public method hands validation, query and failure-check delegates
 * plus message data to the inherited QueryDataModelWithTracingAsync, and the list is wrapped with
 * static filter and sort text. The file has no using System, so TimeZone cannot bind to
 * System.TimeZone here.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.TimeZoneModels;
using ObveRel.Common;
using Globals = Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Validation;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Resources.Globalization;

namespace Obverel.BusinessLogic
{
    public class TimeZoneOperations : BusinessLayerOperations<TimeZone, ReadTimeZoneDTO>,
        ITimeZoneBusinessLayerOperationsAsync
    {
        #region Public Functions

        public async Task<ReadTimeZoneDTO> FetchTimeZoneForTimeZoneIDAsync(int timeZoneID)
        {
            // Validation runs ReadById against a DTO that holds only the ID, and the query then
            // matches entity.TimeZoneID. Both failure messages take the ID in the invariant
            // culture, for example "5" for timeZoneID 5.
            var p = new QueryDataModelParameters<ReadTimeZoneDTO>(_traceSource,
                () => _timeZoneDataModelBuilder.ValidateDataModelAsync(new ReadTimeZoneDTO
                {
                    TimeZoneID = timeZoneID
                }, Globals.Globals.ValidationContext.ReadById),
                ApplicationResourceManager.ResourceString
                    .MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => timeZoneID.ToString(CultureInfo.InvariantCulture),
                () => _timeZoneDataModelBuilder
                    .FetchAsync(entity => entity.TimeZoneID == timeZoneID),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString
                    .MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => timeZoneID.ToString(CultureInfo.InvariantCulture),
                "Time Zone for Time Zone ID");

            // The method name string labels this call for tracing.
            return await QueryDataModelWithTracingAsync(p, "FetchTimeZoneForTimeZoneIDAsync");
        }

        public async Task<QueryResultsContainer<ReadTimeZoneDTO>> GetAllTimeZonesAsync()
        {
            // With no input the validation delegate is null; a null or empty sequence counts as a
            // failure and reports the TimeZone type name.
            var p = new QueryDataModelParameters<IEnumerable<ReadTimeZoneDTO>>(_traceSource,
                null,
                ApplicationResourceManager.ResourceString.MSG_COULD_NOT_RETRIEVE_ALL_ITEMS_OF_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => typeof(TimeZone).Name,
                () => _timeZoneDataModelBuilder.QueryAllAsync(query =>
                    query.OrderBy(entity => entity.TimeZoneID)),
                queryResult => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.MSG_COULD_NOT_FIND_ANY_ITEMS_OF_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => typeof(TimeZone).Name,
                "All Time Zones");

            // Pairs the awaited results with the precomputed filter and sort strings.
            return QueryResultsContainer<ReadTimeZoneDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(p, "GetAllTimeZonesAsync"),
                _filterCommandGetAllTimeZonesAsync,
                _sortCommandGetAllTimeZonesAsync);
        }
        #endregion

        #region Private Helper Functions
        
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) { }
            _isDisposed = true;

            base.Dispose(disposing);
        }
        #endregion


        #region Constructors/Destructor/Clean-up
        /// <summary>
        /// Needs a TimeZoneDataModelBuilder in the container; any other builder leaves the field
        /// null through the as-cast, which fails later when a query delegate runs.
        /// </summary>
        public TimeZoneOperations(IBusinessOperationsDependencyContainer<TimeZone, ReadTimeZoneDTO> container) : base(container)
        {
            _timeZoneDataModelBuilder =
                (container.DataModelBuilder as TimeZoneDataModelBuilder);
        }
        #endregion


        #region Private Member Variables
        private static readonly TraceSource _traceSource = new TraceSource(typeof(TimeZoneOperations).FullName);

        #region Tracing Commands

        private static readonly string _filterCommandGetAllTimeZonesAsync =
            Utilities.GenerateFilterCommand<ReadTimeZoneDTO>(d => d.TimeZoneID > 0);

        /// <summary>
        /// Sort text for ascending TimeZoneID, consistent with the OrderBy applied in
        /// GetAllTimeZonesAsync.
        /// </summary>
        private static readonly string _sortCommandGetAllTimeZonesAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadTimeZoneDTO>(x => x.TimeZoneID),
                Globals.Globals.SortDirection.Ascending);

        #endregion
        private readonly TimeZoneDataModelBuilder _timeZoneDataModelBuilder;

        [UsedImplicitly] private bool _isDisposed;
        #endregion
    }
}
