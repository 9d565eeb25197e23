namespace Obverel.API.Controllers
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using ObveRel.Common;
    using Obverel.BusinessLogic;
    using Obverel.DataModels.DTOs;
    using Obverel.Domain.Common.Utilities;
    using Data.Models.Infrastructure;
    using Obverel.API.Infrastructure;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Entity Query API Controller - Focused on Entity Queries with no Create or Update Capabilities
    /// </summary>
    public abstract class BaseEntityQueryController<TEntity, TEntityID, TEntityDTO> : BaseController where TEntity : Entity where TEntityDTO : DTOBase
    {
        protected readonly IEntityQueryOperations<TEntity, TEntityID, TEntityDTO> EntityQueryOperationsInstance;

        protected readonly TraceSource TraceSource;

        private static readonly Type _entityType = typeof(TEntity);
        private static readonly Type _entityIDType = typeof(TEntityID);

        private static readonly string _entityIDPropertyName = EntityQueryOperations<TEntity, TEntityID, TEntityDTO>.EntityIDPropertyName;

        private static readonly Func<string> _getAllEntityInstancesSortCommandTextRepresentationFunc = () => Utilities.GenerateSortCommand(_entityIDPropertyName, Domain.Common.Globals.Globals.SortDirection.Ascending);

        private static Lazy<ParameterExpression> _entityParameterExpressionLazyInitializer = new Lazy<ParameterExpression>(() => Expression.Parameter(_entityType, EntityQueryOperations<TEntity, TEntityID, TEntityDTO>.EntityName.ToLowerInvariant()));

        private static Lazy<MemberExpression> _entityIDPropertyMemberExpressionLazyInitializer = new Lazy<MemberExpression>(() => Expression.PropertyOrField(_entityParameterExpressionLazyInitializer.Value, _entityIDPropertyName));

        private static Lazy<Expression<Func<TEntity, bool>>> _defaultEntityIDFilteringExpressionForGetAllEntititiesLazyInitializer = new Lazy<Expression<Func<TEntity, bool>>>(() =>
        {
            BinaryExpression entityIDComparisonFilterExpression = null;

            if (_entityIDType == typeof(int))
            {
                entityIDComparisonFilterExpression = Expression.GreaterThan(_entityIDPropertyMemberExpressionLazyInitializer.Value, Expression.Constant(0, typeof(int)));
            }
            else if (_entityIDType == typeof(string))
            {
                entityIDComparisonFilterExpression = Expression.NotEqual(_entityIDPropertyMemberExpressionLazyInitializer.Value, Expression.Constant(null, typeof(string)));
            }

            return entityIDComparisonFilterExpression == null ? null : Expression.Lambda<Func<TEntity, bool>>(entityIDComparisonFilterExpression, _entityParameterExpressionLazyInitializer.Value);
        });

        private static Lazy<Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>> _defaultEntityIDSortingAscendingExpressionLazyInitializer = new Lazy<Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>>(() =>
        {
            UnaryExpression entityIDSortingAscendingBodyExpression = Expression.Quote(Expression.Lambda(_entityIDPropertyMemberExpressionLazyInitializer.Value, _entityParameterExpressionLazyInitializer.Value));

            ParameterExpression entityQueryParameterExpression = Expression.Parameter(typeof(IQueryable<TEntity>), "entityQuery");

            MethodCallExpression entityIDSortExpression = Expression.Call(typeof(Queryable), "OrderBy",
                new[] { _entityParameterExpressionLazyInitializer.Value.Type, _entityIDPropertyMemberExpressionLazyInitializer.Value.Type },
                                    new Expression[] { entityQueryParameterExpression, entityIDSortingAscendingBodyExpression });

            return Expression.Lambda<Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>>>(entityIDSortExpression, entityQueryParameterExpression).Compile();
        });

        protected BaseEntityQueryController(ILogger<BaseEntityQueryController<TEntity, TEntityID, TEntityDTO>> logger,
            IEntityQueryOperations<TEntity, TEntityID, TEntityDTO> entityQueryOperations) : base(logger)
        {
            EntityQueryOperationsInstance = entityQueryOperations;
            DisposeableInstanceCollection.Add(EntityQueryOperationsInstance);
            TraceSource = new TraceSource(GetType().FullName);
        }

        /// <summary>
        /// <para>Method: ExecuteOperationAgainstEntityQueryOperationsInstanceWithDisposalAsync</para>
        /// <para>Description: The code that uses the business layer objects executes through this method (gatekeeper). 
        /// It's main purpose is to wrap the business-layer implementation with the disposal pattern to prevent memory leaks and maintain overall tidy memory management.</para>
        /// </summary>
        protected async Task<TResult> ExecuteOperationAgainstEntityQueryOperationsInstanceWithDisposalAsync<TResult>(Func<IEntityQueryOperations<TEntity, TEntityID, TEntityDTO>, Task<TResult>> entityQueryOperationsFuncAsync)
        {
            using (IEntityQueryOperations<TEntity, TEntityID, TEntityDTO> entityQueryOperations = EntityQueryOperationsInstance)
            {
                return await entityQueryOperationsFuncAsync(EntityQueryOperationsInstance);
            }
        }

        /// <summary>
        /// <para>Method: FetchEntityDTOInstanceForSpecifiedEntityIDWithTracingAndDisposalAsync</para>
        /// <para>Description: Returns the entity instance corresponding to the input entity ID with tracing and disposal functionality baked in.</para>
        /// </summary>
        /// <param name="entityID">The ID of an entity to fetch.</param>
        /// <param name="callingMethodName">The parameter value received from the callerMemberName directive. This parameter isn't explicitly set by method implementers. The value
        /// provided by this directive will flow into the executed code block and be logged as part of the trace messages for this block.
        /// Trace timings are aggregated by calling method, which allows us (and web consumers) to profile the resource, compare, and contrast method performance.</param>
        protected async Task<TEntityDTO> FetchEntityDTOInstanceForSpecifiedEntityIDWithTracingAndDisposalAsync(TEntityID entityID, [CallerMemberName] string callingMethodName = "Unknown Calling Method")
        {
            return await ExecuteStepWithTracingAsync(TraceSource, () => ExecuteOperationAgainstEntityQueryOperationsInstanceWithDisposalAsync(entityQueryOperations => entityQueryOperations.FetchEntityDTOForEntityIDAsync(entityID)),
                callingMethodName);
        }

        /// <summary>
        /// <para>Method: GetAllEntityDTOInstanceWithTracingAndDisposalAsync</para>
        /// <para>Description: Returns the entity instances matching the filter, in the given sort order, with tracing and disposal functionality baked in.
        /// Without a filter or sort, all entities with a valid ID are returned sorted by ID ascending.</para>
        /// </summary>
        /// <param name="entityFiterCommandExpression">The optional filter applied to the entities.</param>
        /// <param name="entitySortingCommandExpression">The optional sort applied to the entities.</param>
        /// <param name="entitySortingCommandExpressionTextGeneratorFunc">The optional function producing the text representation of the sort.</param>
        /// <param name="callingMethodName">The parameter value received from the callerMemberName directive. This parameter isn't explicitly set by method implementers. The value
        /// provided by this directive will flow into the executed code block and be logged as part of the trace messages for this block.
        /// Trace timings are aggregated by calling method, which allows us (and web consumers) to profile the resource, compare, and contrast method performance.</param>
        protected async Task<QueryResultsContainer<TEntityDTO>> GetAllEntityDTOInstanceWithTracingAndDisposalAsync(Expression<Func<TEntity, bool>> entityFiterCommandExpression = null,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> entitySortingCommandExpression = null, Func<string> entitySortingCommandExpressionTextGeneratorFunc = null,
            [CallerMemberName] string callingMethodName = "Unknown Calling Method")
        {
            return await ExecuteStepWithTracingAsync(TraceSource, () => ExecuteOperationAgainstEntityQueryOperationsInstanceWithDisposalAsync(entityQueryOperations => 
                entityQueryOperations.QueryEntityDTOCollectionAsync(entityFiterCommandExpression ?? _defaultEntityIDFilteringExpressionForGetAllEntititiesLazyInitializer.Value,
                entitySortingCommandExpression ?? _defaultEntityIDSortingAscendingExpressionLazyInitializer.Value, entitySortingCommandExpressionTextGeneratorFunc ??
                _getAllEntityInstancesSortCommandTextRepresentationFunc)), callingMethodName);
        }       
    }
}
