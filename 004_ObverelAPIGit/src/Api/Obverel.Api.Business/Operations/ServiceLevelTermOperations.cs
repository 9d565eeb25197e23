/*
 * Serves read-only lookups of service level terms, either one by ID or all of them ordered by ID.
 * Each public method packs validation, query and failure-check delegates with message data into
 * QueryDataModelParameters and passes it to the inherited QueryDataModelWithTracingAsync under
 * this class's trace source. The full set is then wrapped with filter and sort text built once in
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.ServiceLevelTermModels;
using ObveRel.Common;
using Globals = Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Validation;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Resources.Globalization ;

namespace Obverel.BusinessLogic
{
    public class ServiceLevelTermOperations : BusinessLayerOperations<ServiceLevelTerm, ReadServiceLevelTermDTO>,
        IServiceLevelTermBusinessLayerOperationsAsync
    {
        #region Public Functions

        public async Task<ReadServiceLevelTermDTO> FetchServiceLevelTermForServiceLevelTermIDAsync(int serviceLevelTermID)
        {
            // Every argument is a delegate or constant, so no data access happens until the base
            // class invokes them. Both message groups use the same not-found text, and for ID 42
            // the invariant-culture argument yields "42" whatever the thread culture. The entity
            // key is SLTermsID, while the DTO names it ServiceLevelTermID.
            var p = new QueryDataModelParameters<ReadServiceLevelTermDTO>(_traceSource,
                () => _serviceLevelTermDataModelBuilder.ValidateDataModelAsync(new ReadServiceLevelTermDTO
                {
                    ServiceLevelTermID = serviceLevelTermID
                }, Globals.Globals.ValidationContext.ReadById),
                ApplicationResourceManager.ResourceString
                    .MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => serviceLevelTermID.ToString(CultureInfo.InvariantCulture),
                () => _serviceLevelTermDataModelBuilder
                    .FetchAsync(entity => entity.SLTermsID == serviceLevelTermID),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString
                    .MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => serviceLevelTermID.ToString(CultureInfo.InvariantCulture),
                "Service Level Term for Service Level Term ID");

            return await QueryDataModelWithTracingAsync(p, "FetchServiceLevelTermForServiceLevelTermIDAsync");
        }

        /// <summary>
        /// Unlike the single fetch, the failure predicate here also flags an empty result, so a
        /// table with no rows takes the could-not-find-any path.
        /// </summary>
        public async Task<QueryResultsContainer<ReadServiceLevelTermDTO>> GetAllServiceLevelTermsAsync()
        {
            // There is no input to validate, so the validation delegate is null.
            var p = new QueryDataModelParameters<IEnumerable<ReadServiceLevelTermDTO>>(_traceSource,
                null,
                ApplicationResourceManager.ResourceString.MSG_COULD_NOT_RETRIEVE_ALL_ITEMS_OF_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => typeof(ServiceLevelTerm).Name,
                () => _serviceLevelTermDataModelBuilder.QueryAllAsync(query =>
                    query.OrderBy(entity => entity.SLTermsID)),
                queryResult => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.MSG_COULD_NOT_FIND_ANY_ITEMS_OF_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => typeof(ServiceLevelTerm).Name,
                "All Service Level Terms");

            // The filter and sort strings are precomputed statics and are not rebuilt on each
            // call.
            return QueryResultsContainer<ReadServiceLevelTermDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(p, "GetAllServiceLevelTermsAsync"),
                _filterCommandGetAllServiceLevelTermsAsync,
                _sortCommandGetAllServiceLevelTermsAsync);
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
        /// The container's DataModelBuilder must be a ServiceLevelTermDataModelBuilder; otherwise
        /// the as-cast stores null and the query delegates throw NullReferenceException when run.
        /// </summary>
        public ServiceLevelTermOperations(IBusinessOperationsDependencyContainer<ServiceLevelTerm, ReadServiceLevelTermDTO> container) : base(container)
        {
            _serviceLevelTermDataModelBuilder =
                (container.DataModelBuilder as ServiceLevelTermDataModelBuilder);
        }
        #endregion


        #region Private Member Variables
        private static readonly TraceSource _traceSource = new TraceSource(typeof(ServiceLevelTermOperations).FullName);

        #region Tracing Commands

        private static readonly string _filterCommandGetAllServiceLevelTermsAsync =
            Utilities.GenerateFilterCommand<ReadServiceLevelTermDTO>(d => d.ServiceLevelTermID > 0);

        /// <summary>
        /// Sorts ascending by ServiceLevelTermID, matching the OrderBy on SLTermsID. The name is
        /// taken from an expression, so it follows a rename of the DTO property.
        /// </summary>
        private static readonly string _sortCommandGetAllServiceLevelTermsAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadServiceLevelTermDTO>(x => x.ServiceLevelTermID),
                Globals.Globals.SortDirection.Ascending);

        #endregion

        private readonly ServiceLevelTermDataModelBuilder _serviceLevelTermDataModelBuilder;

        [UsedImplicitly] private bool _isDisposed;
        #endregion
    }
}
