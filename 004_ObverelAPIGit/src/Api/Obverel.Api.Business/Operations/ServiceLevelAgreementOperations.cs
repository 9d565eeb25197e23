/*
 * Serves read-only lookups of service level agreements for the business layer: one record by its
 * ID, or every record ordered by ID. Each public method fills a QueryDataModelParameters bundle
 * and hands it to the inherited QueryDataModelWithTracingAsync. The bundle holds an optional
 * validation delegate, the query delegate, and a predicate that marks a result as a failure, each
 * with its resource message and value formatter. All data access goes through the builder taken
 * from the container in the constructor. The list result is wrapped with filter and sort commands
 * that are computed once per type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using ObveRel.Common;

using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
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
    /// <inheritdoc cref="IServiceLevelAgreementBusinessLayerOperationsAsync"/>
    public class ServiceLevelAgreementOperations : BusinessLayerOperations<ServiceLevelAgreement, ReadServiceLevelAgreementDTO>, IServiceLevelAgreementBusinessLayerOperationsAsync
    {
        #region Private Static and Const Fields

        /// <summary>
        /// One static trace source shared by every instance, named after the full type name so
        /// tracing for this class can be configured on its own.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource(typeof(ServiceLevelAgreementOperations).FullName);

        /// <summary>
        /// Built once at type load; the condition ServiceLevelAgreementID &gt; 0 matches every
        /// record with a positive ID, so it describes the unfiltered full list.
        /// </summary>
        private static readonly string _filterCommandGetAllServiceLevelAgreementsAsync =
            Utilities.GenerateFilterCommand<ReadServiceLevelAgreementDTO>(d => d.ServiceLevelAgreementID > 0);

        /// <summary>
        /// Ascending by ServiceLevelAgreementID, the same order the list query applies with OrderBy
        /// on SLAID, so the returned sort command agrees with the actual row order.
        /// </summary>
        private static readonly string _sortCommandGetAllServiceLevelAgreementsAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadServiceLevelAgreementDTO>(x => x.ServiceLevelAgreementID),
                Globals.SortDirection.Ascending);

        #endregion

        #region Private Fields

        /// <summary>
        /// A reference to the <see cref="ServiceLevelAgreementDataModelBuilder" /> instance.
        /// </summary>
        private readonly ServiceLevelAgreementDataModelBuilder _serviceLevelAgreementDataModelBuilder;

        [UsedImplicitly] private bool _isDisposed;

        #endregion

        #region Constructors

        /// <inheritdoc />
        public ServiceLevelAgreementOperations(IBusinessOperationsDependencyContainer<ServiceLevelAgreement, ReadServiceLevelAgreementDTO> container)
            : base(container)
        {
            // The container must hold a ServiceLevelAgreementDataModelBuilder; for any other type
            // the as-cast leaves this field null, and both query methods would then throw a
            // NullReferenceException when their delegates run.
            _serviceLevelAgreementDataModelBuilder = container.DataModelBuilder as ServiceLevelAgreementDataModelBuilder;
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public async Task<ReadServiceLevelAgreementDTO> FetchServiceLevelAgreementForServiceLevelAgreementIDAsync(int serviceLevelAgreementID)
        {
            // The ID is first checked by wrapping it in a bare DTO and validating that DTO in the
            // DataModel context, before the fetch runs; an invalid ID and a missing record both
            // carry the QueryFailedInvalidParameter message.
            var p = new QueryDataModelParameters<ReadServiceLevelAgreementDTO>(
                _traceSource,
                () =>
                {
                    return _serviceLevelAgreementDataModelBuilder.ValidateDataModelAsync(
                        new ReadServiceLevelAgreementDTO { ServiceLevelAgreementID = serviceLevelAgreementID },
                        Globals.ValidationContext.DataModel);
                },
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedInvalidParameter,
                DTOValidationResult.Categories.DataPropertyValue,
                () => serviceLevelAgreementID.ToString(CultureInfo.InvariantCulture),
                () =>
                {
                    // Matches on the entity's SLAID property; a null result is what the following
                    // predicate classes as a failure.
                    return _serviceLevelAgreementDataModelBuilder.FetchAsync(
                        entity => entity.SLAID == serviceLevelAgreementID);
                },
                queryResult => queryResult == null,
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedInvalidParameter,
                DTOValidationResult.Categories.DataPropertyValue,
                () => serviceLevelAgreementID.ToString(CultureInfo.InvariantCulture),
                "Service Level Agreement for Service Level Agreement ID");

            // The DTO produced by the base method is returned as is.
            return await QueryDataModelWithTracingAsync(p);
        }

        /// <inheritdoc />
        public async Task<QueryResultsContainer<ReadServiceLevelAgreementDTO>> GetAllServiceLevelAgreementsAsync()
        {
            // There is no input to check, so the validation delegate is null.
            var p = new QueryDataModelParameters<IEnumerable<ReadServiceLevelAgreementDTO>>(
                _traceSource,
                null,
                ApplicationResourceManager.ResourceString.DataModel_QueryingDataModel,
                DTOValidationResult.Categories.DataPropertyValue,
                () => typeof(ServiceLevelAgreement).Name,
                () =>
                {
                    return _serviceLevelAgreementDataModelBuilder.QueryAllAsync(
                        query => query.OrderBy(entity => entity.SLAID));
                },
                queryResult =>
                {
                    // Both a null result and an empty sequence count as failure, so a table with
                    // zero rows gives the no-records message rather than an empty list.
                    return queryResult == null || !queryResult.Any();
                },
                ApplicationResourceManager.ResourceString.DataModel_QueryFailedNoRecordsFoundForWhereClause,
                DTOValidationResult.Categories.DataPropertyValue,
                () => typeof(ServiceLevelAgreement).Name,
                "All Service Level Agreements");

            // Packages the full list together with the static filter and sort commands, telling
            // consumers the rows are unfiltered and sorted by ID ascending.
            return QueryResultsContainer<ReadServiceLevelAgreementDTO>.CreateForFullResultsQuery(
                await QueryDataModelWithTracingAsync(p),
                _filterCommandGetAllServiceLevelAgreementsAsync,
                _sortCommandGetAllServiceLevelAgreementsAsync);
        }

        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // NOTE: We can NOT dispose of anything that is external to this method.  We did NOT create the references
            // that are being passed in.

            _isDisposed = true;

            // The dispose chain continues to the base class, which handles its own cleanup.
            base.Dispose(disposing);
        }

        #endregion
    }
}
