/*
 * Serves read-only lookups of issue types to the business layer, either a single type by ID or
 * every type. Each public method puts its pieces into one QueryDataModelParameters object for the
 * inherited QueryDataModelWithTracingAsync. Those pieces are an optional validator, messages and
 * categories with their value lambdas, a query on the issue type data model builder, a predicate
 * marking a failed result and a trace label. The builder comes from the container in the
 * constructor, and the trace source and filter and sort text are static, built once per type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Models.IssueTypeModels;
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
    public class IssueTypeOperations : 
        BusinessLayerOperations<IssueType, ReadIssueTypeDTO>, 
        IIssueTypeBusinessLayerOperationsAsync
    {
        [ UsedImplicitly ]
        private bool _isDisposed;

        /// <summary>
        /// A container whose DataModelBuilder is not an IssueTypeDataModelBuilder leaves the field
        /// null through the as cast, so callers must supply that builder type.
        /// </summary>
        public IssueTypeOperations( IBusinessOperationsDependencyContainer<IssueType, ReadIssueTypeDTO> container )
            : base( container )
        {
            _issueTypeDataModelBuilder = container.DataModelBuilder as IssueTypeDataModelBuilder;
        }

        public async Task<ReadIssueTypeDTO> FetchIssueTypeForIssueTypeIDAsync( int issueTypeID )
        {
            // The validator checks a fresh DTO carrying only issueTypeID. The query matches on
            // that ID, and only a null result is treated as failure. The ID is formatted with the
            // invariant culture so messages read the same under any thread culture.
            var p = new QueryDataModelParameters<ReadIssueTypeDTO>(
                _traceSource,
                () => _issueTypeDataModelBuilder.ValidateDataModelAsync(new ReadIssueTypeDTO { IssueTypeID = issueTypeID }, Globals.ValidationContext.DTO ),
                ApplicationResourceManager.ResourceString.DTO_CANNOT_BE_NULL,
                DTOValidationResult.Categories.OperationFailed,
                () => issueTypeID.ToString( CultureInfo.InvariantCulture ),
                () => _issueTypeDataModelBuilder.FetchAsync( issueType => issueType.IssueTypeID == issueTypeID ),
                (queryResult) => queryResult == null,
                ApplicationResourceManager.ResourceString.DTO_CANNOT_BE_NULL,
                DTOValidationResult.Categories.OperationFailed,
                () => issueTypeID.ToString( CultureInfo.InvariantCulture ),
                "IssueType for IssueType ID" );
            return await QueryDataModelWithTracingAsync( p );
        }

        public async Task<QueryResultsContainer<ReadIssueTypeDTO>> GetAllIssueTypesAsync()
        {
            // With no argument there is nothing to validate, hence the null validator. Rows come
            // back sorted by ascending IssueTypeID, and a null or empty sequence is the failure
            // case.
            var p = new QueryDataModelParameters<IEnumerable<ReadIssueTypeDTO>>( 
                _traceSource, 
                null, //no parameter to validate
                ApplicationResourceManager.ResourceString.COLLECTION_SHOULD_NOT_BE_EMPTY,
                DTOValidationResult.Categories.OperationFailed,
                () => typeof(IssueType).Name,
                () => _issueTypeDataModelBuilder.QueryAllAsync( query => query.OrderBy(x => x.IssueTypeID) ),
                (queryResult) => queryResult == null || !queryResult.Any(),
                ApplicationResourceManager.ResourceString.UNABLE_TO_FETCH_ALL,
                DTOValidationResult.Categories.OperationFailed,
                () => typeof(IssueType).Name,
                "All IssueTypes" );
            // The awaited results are wrapped together with the static filter and sort text.
            return QueryResultsContainer<ReadIssueTypeDTO>.CreateForFullResultsQuery(await QueryDataModelWithTracingAsync( p ), _filterCommandGetAllIssueTypesAsync, _sortCommandGetAllIssueTypesAsync );
        }

        /// <summary>
        /// The flag changes only on the first call, yet base.Dispose runs on every call.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // ReSharper disable once RedundantCheckBeforeAssignment
            if( !_isDisposed ) _isDisposed = true;
            base.Dispose( disposing );
        }
        private readonly IssueTypeDataModelBuilder _issueTypeDataModelBuilder;

        #region Private Static Readonly Properties
        /// <summary>
        /// Shared by all instances, this trace source is named by the class's full type name.
        /// </summary>
        private static readonly TraceSource _traceSource = new TraceSource( typeof(IssueTypeOperations).FullName );
        private static readonly string _filterCommandGetAllIssueTypesAsync =
            Utilities.GenerateFilterCommand<ReadIssueTypeDTO>( d => d.IssueTypeID > 0 );
        /// <summary>
        /// Sort text names the IssueTypeID member in ascending order, the same order the
        /// GetAllIssueTypesAsync query applies.
        /// </summary>
        private static readonly string _sortCommandGetAllIssueTypesAsync =
            Utilities.GenerateSortCommand(
                StaticReflection.GetMemberName<ReadIssueTypeDTO>( x => x.IssueTypeID ),
                Globals.SortDirection.Ascending );
        #endregion
    }
}
