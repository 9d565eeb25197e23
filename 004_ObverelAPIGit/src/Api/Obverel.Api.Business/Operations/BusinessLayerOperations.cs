/*
 * BusinessLayerOperations is the abstract base for per-entity operations classes that turn
 * repository entities into DTOs. Its main pipeline, QueryDataModelWithTracingAsync, runs an
 * optional validator and an optional query in that order. Each step runs inside a traced step, and
 * a failed check becomes a ModelValidationException with localized text. Helpers turn text
 * filters, registered sort keys and include strings into LINQ expressions for the repository's
 * paged query. A static dictionary of sort functions is filled through AddEntitySortingExpression
 * and read by GetSortFunctionForSortCommand. Dispose releases the injected container.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Models.NoteModels;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Linq;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Validation;
using Obverel.Resources.Globalization;
using ObveRel.Common;
using ObveRel.Common.Interfaces;

namespace Obverel.BusinessLogic
{
    public abstract class BusinessLayerOperations<TEntity, TDataModel> : IDataModelOperationsAsync<TEntity, TDataModel>
        where TEntity : Entity
        where TDataModel : DTOBase
    {
        /// <summary>
        /// An immutable bundle describing one pipeline run. A null ValidatorFuncAsync or
        /// QueryFuncAsync skips that step. QueryResultFailureFunc is called whenever a query runs,
        /// so it must be supplied together with QueryFuncAsync.
        /// </summary>
        protected class QueryDataModelParameters<TQueryResult>
        {
            public QueryDataModelParameters(
                TraceSource traceSource,
                Func<Task<DTOValidationResults>> validatorFuncAsync,
                ApplicationResourceManager.ResourceString failedValidationResourceString,
                DTOValidationResult.Categories failedValidationCategory,
                Func<string> failedValidationErrorMessageParametersGeneratorFunc,
                Func<Task<TQueryResult>> queryFuncAsync,
                Func<TQueryResult, bool> queryResultFailureFunc,
                ApplicationResourceManager.ResourceString failedQueryResourceString,
                DTOValidationResult.Categories failedQueryCategory,
                Func<string> failedQueryErrorMessageParametersGeneratorFunc,
                string queryDescription
            )
            {
                TraceSource = traceSource;
                ValidatorFuncAsync = validatorFuncAsync;
                FailedValidationResourceString = failedValidationResourceString;
                FailedValidationCategory = failedValidationCategory;
                FailedValidationErrorMessageParametersGeneratorFunc = failedValidationErrorMessageParametersGeneratorFunc;
                QueryFuncAsync = queryFuncAsync;
                QueryResultFailureFunc = queryResultFailureFunc;
                FailedQueryResourceString = failedQueryResourceString;
                FailedQueryCategory = failedQueryCategory;
                FailedQueryErrorMessageParametersGeneratorFunc = failedQueryErrorMessageParametersGeneratorFunc;
                QueryDescription = queryDescription;
            }

            public TraceSource TraceSource { get; }
            public Func<Task<DTOValidationResults>> ValidatorFuncAsync { get; }
            public ApplicationResourceManager.ResourceString FailedValidationResourceString { get; }
            public DTOValidationResult.Categories FailedValidationCategory { get; }
            public Func<string> FailedValidationErrorMessageParametersGeneratorFunc { get; }
            public Func<Task<TQueryResult>> QueryFuncAsync { get; }
            public Func<TQueryResult, bool> QueryResultFailureFunc { get; }
            public ApplicationResourceManager.ResourceString FailedQueryResourceString { get; }
            public DTOValidationResult.Categories FailedQueryCategory { get; }
            public Func<string> FailedQueryErrorMessageParametersGeneratorFunc { get; }
            public string QueryDescription { get; }
        }

        protected const string StoredProcedureInputParameterNameForExecutingUserID = "ExecutingUserID";

        /// <summary>
        /// Static members of a generic class exist once per closed type, so each TEntity/TDataModel
        /// pair has its own dictionary. The keys still carry the entity's full type name from
        /// FormCompositeKeyForType.
        /// </summary>
        protected static ConcurrentDictionary<string, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>> EntitySortingExpressions { get; set; } = new ConcurrentDictionary<string, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>>();

        /// <summary>
        /// Supplies the repository and the data model builder; Dispose(true) disposes it.
        /// </summary>
        protected readonly IBusinessOperationsDependencyContainer<TEntity, TDataModel> Container;

        /// <summary>
        /// Runs once for each closed generic type, so the mapping configuration is applied whenever
        /// a new pair is first used. The Note sort functions go into the Note/ReadNoteDTO
        /// dictionary. Because AddEntitySortingExpression replaces existing entries, registering
        /// them again has no further effect.
        /// </summary>
        static BusinessLayerOperations()
        {
            DataModelMappingConfiguration.Configure();

            BusinessLayerOperations<Note, ReadNoteDTO>.AddEntitySortingExpression("noteid asc", delegate (IQueryable<Note> entity) { return entity.OrderBy(x => x.NoteID); });
            BusinessLayerOperations<Note, ReadNoteDTO>.AddEntitySortingExpression("noteid desc", delegate (IQueryable<Note> entity) { return entity.OrderByDescending(x => x.NoteID); });
        }

        protected BusinessLayerOperations(IBusinessOperationsDependencyContainer<TEntity, TDataModel> container)
        {
            Container = container;
        }

        /// <summary>
        /// Only the key is lowercased. For example, the key "NoteID DESC" on Note becomes the full
        /// type name of Note followed by "-noteid desc", which makes sort lookups case-insensitive.
        /// </summary>
        protected static string FormCompositeKeyForType(string key)
        {
            return typeof(TEntity).FullName + "-" + key.ToLowerInvariant();
        }

        /// <summary>
        /// Both AddOrUpdate delegates return the new value, so a key registered twice keeps the
        /// most recent function.
        /// </summary>
        protected static void AddEntitySortingExpression(string key, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> value)
        {
            string compositeEntityKey = FormCompositeKeyForType(key);

            EntitySortingExpressions.AddOrUpdate(compositeEntityKey,
                delegate (string absentKey)
                {
                    return value;
                },
                delegate (string existingKey, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> existingValue)
                {
                    return value;
                });
        }

        /// <summary>
        /// Fills the property name into the API resource text about a deprecated property.
        /// </summary>
        protected static string GenerateDeprecatedPropertyWarningTextForIgnoredPropertyValue(string propertyName)
        {
            return ApplicationResourceManager.GetFormattedResourceString(ApplicationResourceManager.ResourceString.SPECIFIED_OPERATION_USING_DEPRECATED_PROPERTY_INFO_TEXT, ApplicationResourceManager.ApplicationResourceDeployment.Api, propertyName);
        }

        /// <summary>
        /// Pipeline order: run the validator, throw if its results are invalid, run the query,
        /// throw if QueryResultFailureFunc returns true, then return the result. The caller
        /// attributes fill in the member, file and line so that every trace step names its caller.
        /// Validation failures include the validator's results in the exception text, while query
        /// failures carry only the resource text.
        /// </summary>
        protected async Task<TQueryResult> QueryDataModelWithTracingAsync<TQueryResult>(
            QueryDataModelParameters<TQueryResult> queryDataModelParameters, [CallerMemberName]
            string callingMemberName = "Unknown Calling Member",
            [CallerFilePath]
            string sourceFilePath = "",
            [CallerLineNumber]
            int sourceLineNumber = 0)
        {
            // Returned unchanged when no query delegate is supplied.
            TQueryResult queryResult = default(TQueryResult);

            DTOValidationResults validationResults = null;

            if (queryDataModelParameters.ValidatorFuncAsync != null)
            {
                await queryDataModelParameters.TraceSource.TraceBeforeAndAfterStepAsync(
                    async delegate
                    {
                        validationResults = await queryDataModelParameters.ValidatorFuncAsync();
                    },
                    queryDataModelParameters.QueryDescription + " Validation Step", callingMemberName, sourceFilePath, sourceLineNumber);

                // The validity check is a separate traced step, run after the validator has
                // completed and stored validationResults.
                queryDataModelParameters.TraceSource.TraceBeforeAndAfterStep(delegate
                {
                    ThrowDTOValidationExceptionForFailedTest(
                        delegate
                        {
                            return !validationResults.IsValid;
                        },
                        queryDataModelParameters.FailedValidationResourceString,
                        validationResults,
                        queryDataModelParameters.FailedValidationCategory,
                        queryDataModelParameters.FailedValidationErrorMessageParametersGeneratorFunc,
                        queryDataModelParameters.TraceSource);
                }, queryDataModelParameters.QueryDescription + " Validation Results Step", callingMemberName, sourceFilePath, sourceLineNumber);
            }

            if (queryDataModelParameters.QueryFuncAsync != null)
            {
                await queryDataModelParameters.TraceSource.TraceBeforeAndAfterStepAsync(
                    async delegate
                    {
                        queryResult = await queryDataModelParameters.QueryFuncAsync();
                    },
                    queryDataModelParameters.QueryDescription + " Query Step", callingMemberName, sourceFilePath, sourceLineNumber);

                queryDataModelParameters.TraceSource.TraceBeforeAndAfterStep(
                    delegate
                    {
                        ThrowDTOValidationExceptionForFailedTest(
                            delegate
                            {
                                // True means the result is a failure; for example, the attachment
                                // fetch returns true for null.
                                return queryDataModelParameters.QueryResultFailureFunc(queryResult);
                            },
                            queryDataModelParameters.FailedQueryResourceString,
                            null,
                            queryDataModelParameters.FailedQueryCategory,
                            queryDataModelParameters.FailedQueryErrorMessageParametersGeneratorFunc,
                            queryDataModelParameters.TraceSource);
                    },
                    queryDataModelParameters.QueryDescription + " Query Results Validation Step", callingMemberName, sourceFilePath, sourceLineNumber);
            }

            return queryResult;
        }

        /// <summary>
        /// Throws only when a test is supplied and it returns true. The message is the plain
        /// resource text, or the formatted text when a parameter generator exists. For example,
        /// ITEM_FOR_ID_NOT_FOUND with a generator returning "17" gives the not-found text filled
        /// with 17. When validation results are passed, a newline and their string form are
        /// appended. The error is traced before the exception is thrown.
        /// </summary>
        protected void ThrowDTOValidationExceptionForFailedTest(Func<bool> testExpression, ApplicationResourceManager.ResourceString errorMessageResourceString, DTOValidationResults dtoValidationResults,
            DTOValidationResult.Categories errorCategory = DTOValidationResult.Categories.DataModelValidation,
            Func<string> errorMessageResourceParameterGenerator = null,
            TraceSource traceSource = null)
        {
            if (testExpression != null && testExpression())
            {
                var errorMessageText = errorMessageResourceParameterGenerator == null ?
                    ApplicationResourceManager.GetResourceString(errorMessageResourceString, ApplicationResourceManager.ApplicationResourceDeployment.Api) :
                    ApplicationResourceManager.GetFormattedResourceString(errorMessageResourceString, ApplicationResourceManager.ApplicationResourceDeployment.Api, errorMessageResourceParameterGenerator());

                var errorMessage = dtoValidationResults == null ? errorMessageText : $"{errorMessageText}\n{dtoValidationResults}";

                var dtoValidationException = new ModelValidationException(errorMessage) { Category = errorCategory };

                if (traceSource != null) traceSource.TraceEvent(TraceEventType.Error, CommonSettings.Default.GenericTraceSourceEventID, Domain.Common.Utilities.Utilities.TraceTextWithThreadIDGenerator(errorMessage));

                throw dtoValidationException;
            }
        }

        /// <summary>
        /// Parses Dynamic LINQ text, such as a comparison on an entity property, into a predicate
        /// over TEntity. A null or whitespace command yields null, and parse errors come from the
        /// parser.
        /// </summary>
        protected Expression<Func<TEntity, bool>> GetFilterExpressionForFilterCommand(string filterCommand)
        {
            Expression<Func<TEntity, bool>> filterExpression = null;

            if (!string.IsNullOrWhiteSpace(filterCommand)) { filterExpression = System.Linq.Dynamic.Core.DynamicExpressionParser.ParseLambda<TEntity, bool>(null, false, filterCommand); }

            return filterExpression;
        }

        /// <summary>
        /// Returns null both for a null command and for a key never registered for this entity
        /// type.
        /// </summary>
        protected Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> GetSortFunctionForSortCommand(string sortCommand)
        {
            if (sortCommand == null) { return null; }

            string compositeEntityKey = FormCompositeKeyForType(sortCommand);

            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> sortExpression = null;

            if (EntitySortingExpressions.ContainsKey(compositeEntityKey)) { sortExpression = EntitySortingExpressions[compositeEntityKey]; }

            return sortExpression;
        }

        /// <summary>
        /// Each include string is parsed into a lambda returning object; the first Select passes
        /// the strings through unchanged. A null collection gives null, and an empty one gives an
        /// empty list.
        /// </summary>
        protected List<Expression<Func<TEntity, object>>> GetIncludeExpressionListForIncludesCollection(IEnumerable<string> includes)
        {
            List<Expression<Func<TEntity, object>>> includeList = null;

            if (includes != null) { includeList = includes.Select(delegate (string include) { return (include); }).Select(delegate (string includeLambda) { return System.Linq.Dynamic.Core.DynamicExpressionParser.ParseLambda<TEntity, object>(null, false, includeLambda); }).ToList(); }

            return includeList;
        }

        /// <summary>
        /// Looks up the entity by key and lets the builder turn the result into a DTO.
        /// </summary>
        protected virtual async Task<TDataModel> FetchByIDAsync(int id)
        {
            TEntity entity = await Container.Repository.FindAsync(id);

            return (await Container.DataModelBuilder.CreateDataModelFromEntityModelAsync(entity));
        }

        /// <summary>
        /// The DTO predicate is converted into an entity predicate so that the repository can run
        /// it.
        /// </summary>
        protected virtual async Task<TDataModel> SingleOrDefaultAsync(Expression<Func<TDataModel, bool>> query)
        {
            Expression<Func<TEntity, bool>> predicate = query.Convert<TDataModel, TEntity>();
            TEntity entity = await Container.Repository.SingleOrDefaultAsync(predicate);

            return (await Container.DataModelBuilder.CreateDataModelFromEntityModelAsync(entity));
        }

        /// <summary>
        /// The total count uses the filter alone, while the page uses the filter, sort, includes,
        /// page index and page size. So with 45 matching rows and a page size of 20, TotalCount is
        /// 45 and CountForPage is at most 20. Entities are mapped with the AutoMapper mapper rather
        /// than the data model builder. An unknown sort key gives a null sort function.
        /// </summary>
        protected virtual async Task<IQueryResultsContainer<TDataModel>> QueryAsync(int pageIndex, int pageSize, Expression<Func<TDataModel, bool>> query, string sortCommand, string[] includes = null)
        {
            Expression<Func<TEntity, bool>> filterPredicate = query.Convert<TDataModel, TEntity>();

            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> sortFunction = GetSortFunctionForSortCommand(sortCommand);

            List<Expression<Func<TEntity, object>>> includeList = GetIncludeExpressionListForIncludesCollection(includes);

            long totalCount = await Container.Repository.LongCountAsync(filterPredicate);

            List<TEntity> entities = await Container.Repository.SelectListAsync(filterPredicate, sortFunction, includeList, pageIndex, pageSize);

            List<TDataModel> result = DataModelMappingConfiguration.CurrentMapper.Map<List<TDataModel>>(entities);

            ICollection<TDataModel> resultAsCollection = new Collection<TDataModel>(result);

            return
                new QueryResultsContainer<TDataModel>
                {
                    PageIndex = pageIndex,
                    PageSize = pageSize,
                    CountForPage = result.Count,
                    TotalCount = totalCount,
                    FilterCommand = query.GenerateTextRepresentation(),
                    SortCommand = sortCommand,
                    Collection = resultAsCollection
                };
        }

        /// <summary>
        /// Hands off to the mapping configuration's own validity check.
        /// </summary>
        public static void AssertDataMappingConfigurationIsValid()
        {
            DataModelMappingConfiguration.AssertConfigurationIsValid();
        }

        /// <summary>
        /// The default produces no warnings; derived classes can override it to report problems
        /// with a DTO.
        /// </summary>
        public virtual IEnumerable<string> GenerateDataModelWarningTextSet<TDataModelForWarnings>(TDataModelForWarnings dataModel) where TDataModelForWarnings : class
        {
            return Enumerable.Empty<string>();
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Private, so derived classes keep their own flags.
        /// </summary>
        private bool _isDisposed;

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization follows the standard dispose pattern once managed cleanup
            // has run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, so the container is disposed at most once.
            if (_isDisposed) return;

            // The container is disposed only on the Dispose() path, where disposing is true.
            if (disposing)
            {
                Container?.Dispose();
            }

            _isDisposed = true;
        }

        #endregion
    }
}
