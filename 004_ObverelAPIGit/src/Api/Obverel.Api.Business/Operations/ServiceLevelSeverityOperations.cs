/*
 * Answers read-only queries for service level severities, either a single severity by ID or the
 * full set sorted by SeverityID. Both public methods follow one pattern: build a
 * QueryDataModelParameters of delegates, resource strings and value formatters, then await the
 * inherited QueryDataModelWithTracingAsync with it. The single fetch adds a validation step on the
 * ID, while the list query skips validation and treats an empty result as a failure. The
 * ServiceLevelSeverityDataModelBuilder cast from the container in the constructor backs every
 * query. Static filter and sort strings are built once and returned with the full list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using ObveRel.Common;

using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Business;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;

using AutoMapper;


namespace Obverel.BusinessLogic
{
    /// <inheritdoc cref="IServiceLevelSeverityBusinessLayerOperationsAsync"/>
    public class ServiceLevelSeverityOperations : BusinessLayerOperations<ServiceLevelSeverity, ReadServiceLevelSeverityDTO>, IServiceLevelSeverityBusinessLayerOperationsAsync
    {
        #region Private Static and Const Fields

        /// <summary>
        /// A single static trace source for the class, keyed by its full type name.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(ServiceLevelSeverityOperations).FullName);

        /// <summary>
        /// Created once; SeverityID &gt; 0 is true for every record with a positive ID, so the
        /// filter describes the whole table.
        /// </summary>
        private static readonly string _filterCommandGetAllServiceLevelSeveritiesAsync =
            Utilities.GenerateFilterCommand<ReadServiceLevelSeverityDTO>(d => d.SeverityID > 0);

        /// <summary>
        /// Ascending on SeverityID, consistent with the OrderBy on SeverityID applied in the list
        /// query.
        /// </summary>
        private static readonly string _sortCommandGetAllServiceLevelSeveritiesAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadServiceLevelSeverityDTO>(x => x.SeverityID),
                Globals.SortDirection.Ascending);

        #endregion

        #region Private Fields

        /// <summary>
        /// A reference to the <see cref="ServiceLevelSeverityDataModelBuilder" /> instance.
        /// </summary>
        private readonly ServiceLevelSeverityDataModelBuilder _serviceLevelSeverityDataModelBuilder;

        [UsedImplicitly] private bool _isDisposed;

        #endregion

        #region Constructors

        /// <inheritdoc />
        public ServiceLevelSeverityOperations(IBusinessOperationsDependencyContainer<ServiceLevelSeverity, ReadServiceLevelSeverityDTO> container)
            : base(container)
        {
            // The builder in the container must be a ServiceLevelSeverityDataModelBuilder; any
            // other type makes this field null through the as-cast, and queries then throw when
            // their delegates execute.
            _serviceLevelSeverityDataModelBuilder = container.DataModelBuilder as ServiceLevelSeverityDataModelBuilder;
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public async Task<ReadServiceLevelSeverityDTO> FetchServiceLevelSeverityForServiceLevelSeverityIDAsync(int serviceLevelSeverityID)
        {
            // The requested ID is set on an otherwise empty ReadServiceLevelSeverityDTO so the
            // builder can validate it in the DataModel context before querying. Both validation
            // failure and a missing record use the QueryFailedInvalidParameter message, with the
            // ID rendered in the invariant culture.
            var p = new QueryDataModelParameters<ReadServiceLevelSeverityDTO>(
                _traceSource,
                () =>
                {
                    return _serviceLevelSeverityDataModelBuilder.ValidateDataModelAsync(
                        new ReadServiceLevelSeverityDTO { SeverityID = serviceLevelSeverityID },
                        Globals.ValidationContext.DataModel);
                },
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedInvalidParameter,
                DTOValidationResult.Categories.DataPropertyValue,
                () => serviceLevelSeverityID.ToString(CultureInfo.InvariantCulture),
                () =>
                {
                    // Unlike the other lookups, both the DTO and the entity use the property name
                    // SeverityID; a null match counts as failure.
                    return _serviceLevelSeverityDataModelBuilder.FetchAsync(
                        entity => entity.SeverityID == serviceLevelSeverityID);
                },
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedInvalidParameter,
                DTOValidationResult.Categories.DataPropertyValue,
                () => serviceLevelSeverityID.ToString(CultureInfo.InvariantCulture),
                "Service Level Severity for Service Level Severity ID");

            // Returns whatever DTO the base query produces.
            return await QueryDataModelWithTracingAsync(p);
        }

        /// <inheritdoc />
        public async Task<QueryResultsContainer<ReadServiceLevelSeverityDTO>> GetAllServiceLevelSeveritiesAsync()
        {
            // With no caller input there is nothing to validate, so that delegate is null.
            var p = new QueryDataModelParameters<IEnumerable<ReadServiceLevelSeverityDTO>>(
                _traceSource,
                null,
                ApplicationResourceManager.ResourceString.DataModel_QueryingDataModel,
                DTOValidationResult.Categories.DataPropertyValue,
                () => typeof(ServiceLevelSeverity).Name,
                () =>
                {
                    return _serviceLevelSeverityDataModelBuilder.QueryAllAsync(
                        query => query.OrderBy(entity => entity.SeverityID));
                },
                queryResult =>
                {
                    // Zero rows is treated the same as null and leads to the no-records-found
                    // message.
                    return queryResult == null || !queryResult.Any();
                },
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedNoRecordsFoundForWhereClause,
                DTOValidationResult.Categories.DataPropertyValue,
                () => typeof(ServiceLevelSeverity).Name,
                "All Service Level Severities");

            // The static commands travel with the results, marking the list as complete and sorted
            // by SeverityID ascending.
            return QueryResultsContainer<ReadServiceLevelSeverityDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(p),
                _filterCommandGetAllServiceLevelSeveritiesAsync,
                _sortCommandGetAllServiceLevelSeveritiesAsync);
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // NOTE: We can NOT dispose of anything that is external to this method.  We did NOT create the references
            // that are being passed in.

            _isDisposed = true;

            // Disposal is forwarded to the base class after the flag is set.
            base.Dispose(disposing);
        }

        #endregion
    }
}
