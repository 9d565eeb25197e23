/*
 * Serves read-only lookups of issue subtypes to the business layer, either one by ID or the whole
 * set. Each public method puts several pieces into one QueryDataModelParameters object and passes
 * it to the inherited QueryDataModelWithTracingAsync. Those pieces are a validation step, resource
 * messages with their value lambdas, a query against the subtype data model builder, a failure
 * test on the result and a trace label. The builder is taken from the container once in the
 * constructor. The trace source, filter text and sort text are static and shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Reflection;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Validation;
using Obverel.Domain.DataAccess.Models;
using Obverel.Resources.Globalization;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
    public class IssueSubTypeOperations : 
        BusinessLayerOperations<IssueSubType, ReadIssueSubTypeDTO>, 
        IIssueSubTypeBusinessLayerOperationsAsync
    {
        [ UsedImplicitly ]
        private bool _isDisposed;

        /// <summary>
        /// The as cast yields null when the container's DataModelBuilder is some other type, so the
        /// container must supply an IssueSubTypeDataModelBuilder for either query method to work.
        /// </summary>
        public IssueSubTypeOperations( IBusinessOperationsDependencyContainer<IssueSubType, ReadIssueSubTypeDTO> container )
            : base( container )
        {
            _issueSubTypeDataModelBuilder = container.DataModelBuilder as IssueSubTypeDataModelBuilder;
        }

        public async Task<ReadIssueSubTypeDTO> FetchIssueSubTypeForIssueSubTypeIDAsync( int issueSubTypeID )
        {
            // Validation runs on a new DTO holding only the requested ID, with its other
            // properties at their defaults. The fetch filters on that ID, and a null result is the
            // failure case. Both message values format the ID with the invariant culture, so the
            // text does not vary with the thread's culture.
            var p = new QueryDataModelParameters<ReadIssueSubTypeDTO>(
                _traceSource,
                () => _issueSubTypeDataModelBuilder.ValidateDataModelAsync(new ReadIssueSubTypeDTO { IssueSubTypeID = issueSubTypeID }, Globals.ValidationContext.DTO ),
                ApplicationResourceManager.ResourceString.DTO_CANNOT_BE_NULL,
                DTOValidationResult.Categories.OperationFailed,
                () => issueSubTypeID.ToString( CultureInfo.InvariantCulture ),
                () => _issueSubTypeDataModelBuilder.FetchAsync( issueSubType => issueSubType.IssueSubTypeID == issueSubTypeID ),
                (queryResult) => queryResult == null,
                ApplicationResourceManager.ResourceString.DTO_CANNOT_BE_NULL,
                DTOValidationResult.Categories.OperationFailed,
                () => issueSubTypeID.ToString( CultureInfo.InvariantCulture ),
                "IssueSubType for IssueSubType ID" );
            return await QueryDataModelWithTracingAsync( p );
        }

        public async Task<QueryResultsContainer<ReadIssueSubTypeDTO>> GetAllIssueSubTypesAsync()
        {
            // No validator is passed because there is no input to check. The query orders rows by
            // ascending IssueSubTypeID, and both a null and an empty result count as failure.
            var p = new QueryDataModelParameters<IEnumerable<ReadIssueSubTypeDTO>>( 
                _traceSource, 
                null, //no parameter to validate
                ApplicationResourceManager.ResourceString.COLLECTION_SHOULD_NOT_BE_EMPTY,
                DTOValidationResult.Categories.OperationFailed,
                () => typeof(IssueSubType).Name,
                () => _issueSubTypeDataModelBuilder.QueryAllAsync( query => query.OrderBy(x => x.IssueSubTypeID) ),
                (queryResult) => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.UNABLE_TO_FETCH_ALL,
                DTOValidationResult.Categories.OperationFailed,
                () => typeof(IssueSubType).Name,
                "All IssueSubTypes" );
            // The awaited results are wrapped together with the static filter and sort text.
            return QueryResultsContainer<ReadIssueSubTypeDTO>.CreateForFullResultsQuery(await QueryDataModelWithTracingAsync( p ), _filterCommandGetAllIssueSubTypesAsync, _sortCommandGetAllIssueSubTypesAsync );
        }

        /// <summary>
        /// The flag is set at most once, while base.Dispose is called on every call whatever the
        /// flag holds.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // ReSharper disable once RedundantCheckBeforeAssignment
            if( !_isDisposed ) _isDisposed = true;
            base.Dispose( disposing );
        }
        private readonly IssueSubTypeDataModelBuilder _issueSubTypeDataModelBuilder;

        #region Private Static Readonly Properties
        /// <summary>
        /// One trace source per class, named by its full type name and shared by all instances and
        /// both query methods.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource( typeof(IssueSubTypeOperations).FullName );
        private static readonly string _filterCommandGetAllIssueSubTypesAsync =
            Utilities.GenerateFilterCommand<ReadIssueSubTypeDTO>( d => d.IssueSubTypeID > 0 );
        /// <summary>
        /// Sort text names the IssueSubTypeID member in ascending order, the same order the
        /// GetAllIssueSubTypesAsync query applies.
        /// </summary>
        private static readonly string _sortCommandGetAllIssueSubTypesAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadIssueSubTypeDTO>( x => x.IssueSubTypeID ),
                Globals.SortDirection.Ascending );
        #endregion
    }
}
