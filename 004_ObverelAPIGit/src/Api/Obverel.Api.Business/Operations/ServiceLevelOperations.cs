/*
 * Provides read-only queries for service levels: fetch one by its ID, or list them all in
 * ascending ID order. Each method describes its query as a QueryDataModelParameters instance. The
 * instance bundles validation, query and failure-check delegates with resource messages, and the
 * inherited QueryDataModelWithTracingAsync runs the query and returns its result. Both methods
 * depend on the ServiceLevelDataModelBuilder pulled from the dependency container at construction.
 * The full-list result carries filter and sort commands that are built once in static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using ObveRel.Common;

using Obverel.API.Data.Models.Models.ServiceLevelModels;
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
#pragma warning disable 1591

    /// <inheritdoc cref="IServiceLevelBusinessLayerOperationsAsync"/>
    public class ServiceLevelOperations : BusinessLayerOperations<ServiceLevel, ReadServiceLevelDTO>, IServiceLevelBusinessLayerOperationsAsync
    {
        #region Private Static and Const Fields

        /// <summary>
        /// Shared across all instances; its name is the full type name, which lets trace
        /// configuration target this class by that name.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(ServiceLevelOperations).FullName);

        /// <summary>
        /// Static and built a single time; ServiceLevelID &gt; 0 holds for every record with a
        /// positive ID, which marks the list as unfiltered.
        /// </summary>
        private static readonly string _filterCommandGetAllServiceLevelsAsync =
            Utilities.GenerateFilterCommand<ReadServiceLevelDTO>(d => d.ServiceLevelID > 0);

        /// <summary>
        /// Sorting by ServiceLevelID ascending mirrors the OrderBy on SLID in
        /// GetAllServiceLevelsAsync, so the reported order matches the data.
        /// </summary>
        private static readonly string _sortCommandGetAllServiceLevelsAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadServiceLevelDTO>(x => x.ServiceLevelID),
                Globals.SortDirection.Ascending);

        #endregion

        #region Private Fields

        /// <summary>
        /// A reference to the <see cref="ServiceLevelDataModelBuilder" /> instance.
        /// </summary>
        private readonly ServiceLevelDataModelBuilder _serviceLevelDataModelBuilder;

        [UsedImplicitly] private bool _isDisposed;

        #endregion

        #region Constructors

        /// <inheritdoc />
        public ServiceLevelOperations(IBusinessOperationsDependencyContainer<ServiceLevel, ReadServiceLevelDTO> container) : base(container)
        {
            // If the container's builder is not a ServiceLevelDataModelBuilder, the as-cast yields
            // null and every later query delegate fails on first use.
            _serviceLevelDataModelBuilder = container.DataModelBuilder as ServiceLevelDataModelBuilder;
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public async Task<ReadServiceLevelDTO> FetchServiceLevelForServiceLevelIDAsync(int serviceLevelID)
        {
            // Validation runs on a throwaway DTO that carries only the requested ID, checked in
            // the DataModel context. An ID of 1234 is formatted with the invariant culture as
            // "1234", never with a culture group separator.
            var p = new QueryDataModelParameters<ReadServiceLevelDTO>(
                _traceSource,
                () =>
                {
                    return _serviceLevelDataModelBuilder.ValidateDataModelAsync(
                        new ReadServiceLevelDTO {ServiceLevelID = serviceLevelID},
                        Globals.ValidationContext.DataModel);
                },
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedInvalidParameter,
                DTOValidationResult.Categories.DataPropertyValue,
                () => serviceLevelID.ToString(CultureInfo.InvariantCulture),
                () => _serviceLevelDataModelBuilder.FetchAsync(entity => entity.SLID == serviceLevelID),
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedInvalidParameter,
                DTOValidationResult.Categories.DataPropertyValue,
                () => serviceLevelID.ToString(CultureInfo.InvariantCulture),
                "Service Level for Service Level ID");
            // The awaited DTO is passed straight back to the caller.
            return await QueryDataModelWithTracingAsync(p);
        }

        /// <inheritdoc />
        public async Task<QueryResultsContainer<ReadServiceLevelDTO>> GetAllServiceLevelsAsync()
        {
            // No argument means nothing to validate, hence the null validation delegate.
            var p = new QueryDataModelParameters<IEnumerable<ReadServiceLevelDTO>>(
                _traceSource,
                null,
                ApplicationResourceManager.ResourceString.DataModel_QueryingDataModel,
                DTOValidationResult.Categories.DataPropertyValue,
                () => typeof(ServiceLevel).Name,
                () => _serviceLevelDataModelBuilder.QueryAllAsync(query => query.OrderBy(entity => entity.SLID)),
                queryResult => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedNoRecordsFoundForWhereClause,
                DTOValidationResult.Categories.DataPropertyValue,
                () => typeof(ServiceLevel).Name,
                "All Service Levels");

            // The static filter and sort commands are attached so consumers know this is the
            // complete list in ascending ID order.
            return QueryResultsContainer<ReadServiceLevelDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(p),
                _filterCommandGetAllServiceLevelsAsync,
                _sortCommandGetAllServiceLevelsAsync);
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // NOTE: We can NOT dispose of anything that is external to this method.  We did NOT create the references
            // that are being passed in.

            _isDisposed = true;

            // Base disposal still runs after the flag is set.
            base.Dispose(disposing);
        }

        #endregion
    }
#pragma warning restore 1591
}
