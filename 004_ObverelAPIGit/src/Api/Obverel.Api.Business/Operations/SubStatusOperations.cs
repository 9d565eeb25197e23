/*
 * Serves read-only lookups of substatuses, either a single one by SubStatusID or all of them in ID
 * order. Each public method describes its work as delegates and messages in
 * QueryDataModelParameters and leaves running, checking and tracing to the inherited
 * QueryDataModelWithTracingAsync. The list result is wrapped with filter and sort text computed
 * once per type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.SubStatusModels;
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
    public class SubStatusOperations : BusinessLayerOperations<SubStatus, ReadSubStatusDTO>,
        ISubStatusBusinessLayerOperationsAsync
    {
        #region Public Functions

        public async Task<ReadSubStatusDTO> FetchSubStatusForSubStatusIDAsync(int subStatusID)
        {
            // The ReadSubStatusDTO carries only the ID into ReadById validation. A null fetch
            // result is flagged as a failure and reported with the ID text, formatted in the
            // invariant culture, for example "7" for subStatusID 7.
            var p = new QueryDataModelParameters<ReadSubStatusDTO>(_traceSource,
                () => _subStatusDataModelBuilder.ValidateDataModelAsync(new ReadSubStatusDTO
                {
                    SubStatusID = subStatusID
                }, Globals.Globals.ValidationContext.ReadById),
                ApplicationResourceManager.ResourceString
                    .MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => subStatusID.ToString(CultureInfo.InvariantCulture),
                () => _subStatusDataModelBuilder.FetchAsync( subStatus => subStatus.SubStatusID == subStatusID),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString
                    .MSG_COULD_NOT_FIND_ITEM_WITH_ID_WITH_VALUE_AND_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => subStatusID.ToString(CultureInfo.InvariantCulture),
                "SubStatus for SubStatus ID");

            return await QueryDataModelWithTracingAsync(p, "FetchSubStatusForSubStatusIDAsync");
        }

        /// <summary>
        /// Only the all-items query treats an empty sequence as a failure; the fetch above flags
        /// null alone.
        /// </summary>
        public async Task<QueryResultsContainer<ReadSubStatusDTO>> GetAllSubStatusesAsync()
        {
            // The validation delegate is null because there is no input, and
            // typeof(SubStatus).Name fills both messages.
            var p = new QueryDataModelParameters<IEnumerable<ReadSubStatusDTO>>(_traceSource,
                null,
                ApplicationResourceManager.ResourceString.MSG_COULD_NOT_RETRIEVE_ALL_ITEMS_OF_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => typeof(SubStatus).Name,
                () => _subStatusDataModelBuilder.QueryAllAsync(query =>
                    query.OrderBy(x => x.SubStatusID)),
                queryResult => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.MSG_COULD_NOT_FIND_ANY_ITEMS_OF_TYPE_FORMAT,
                DTOValidationResult.Categories.FailureRetrievingResults,
                () => typeof(SubStatus).Name,
                "All SubStatuses");

            return QueryResultsContainer<ReadSubStatusDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(p, "GetAllSubStatusesAsync"),
                _filterCommandGetAllSubStatusesAsync,
                _sortCommandGetAllSubStatusesAsync);
        }
        #endregion

        #region Private Helper Functions

        /// <summary>
        /// Sets the flag, then lets the base class release what it holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed) { }
            _isDisposed = true;

            base.Dispose(disposing);
        }
        #endregion


        #region Constructors/Destructor/Clean-up
        /// <summary>
        /// The builder must be a SubStatusDataModelBuilder; otherwise the as-cast gives null, and
        /// the delegates in both query methods would throw when invoked.
        /// </summary>
        public SubStatusOperations(IBusinessOperationsDependencyContainer<SubStatus, ReadSubStatusDTO> container) : base(container)
        {
            _subStatusDataModelBuilder =
                (container.DataModelBuilder as SubStatusDataModelBuilder);
        }
        #endregion


        #region Private Member Variables
        private static readonly TraceSource _traceSource = new TraceSource(typeof(SubStatusOperations).FullName);

        #region Tracing Commands

        /// <summary>
        /// Filter text for ID &gt; 0, generated once at type initialisation and reported with every
        /// GetAllSubStatusesAsync result.
        /// </summary>
        private static readonly string _filterCommandGetAllSubStatusesAsync =
            Utilities.GenerateFilterCommand<ReadSubStatusDTO>(d => d.SubStatusID > 0);

        private static readonly string _sortCommandGetAllSubStatusesAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadSubStatusDTO>(x => x.SubStatusID),
                Globals.Globals.SortDirection.Ascending);

        #endregion

        private readonly SubStatusDataModelBuilder _subStatusDataModelBuilder;

        [UsedImplicitly] private bool _isDisposed;
        #endregion
    }
}
