/*
 * Looks up entities of one type through the repository held by the injected dependency container
 * and maps them to DTOs with the current AutoMapper configuration. A single-entity lookup builds
 * an equality filter on the entity's ID property at run time from the two static names. A
 * collection query passes the caller's filter and sort straight to the repository and wraps the
 * mapped list together with text descriptions of that filter and sort. Disposing the operations
 * disposes the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Data.Extensions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.DataModels;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Common.ExtensionMethods;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// Read-only queries of one entity type by its ID or by a filter, returned as DTOs.
    /// </summary>
    public class EntityQueryOperations<TEntity, TEntityID, TEntityDTO> : IEntityQueryOperations<TEntity, TEntityID, TEntityDTO>
        where TEntity : Entity
        where TEntityDTO : DTOBase
    {
        /// <summary>
        /// Supplies the repository for both queries; Dispose passes disposal on to it.
        /// </summary>
        private readonly IEntityQueryOperationsDependencyContainer<TEntity> _container;
        /// <summary>
        /// Set on the first Dispose, so a second call does not dispose the container again.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// The entity's name (its class name).
        /// </summary>
        public static string EntityName { get; } = typeof(TEntity).Name;

        /// <summary>
        /// The name of the entity's ID property: the one its <see cref="CustomEntityIdPropertyNameAttribute"/> names, else "&lt;EntityName&gt;ID".
        /// </summary>
        public static string EntityIDPropertyName { get; } = typeof(TEntity).GetCustomAttribute<CustomEntityIdPropertyNameAttribute>()?.PropertyName ?? EntityName + "ID";

        public EntityQueryOperations(IEntityQueryOperationsDependencyContainer<TEntity> container)
        {
            _container = container;
        }

        public async Task<TEntityDTO> FetchEntityDTOForEntityIDAsync(TEntityID entityID)
        {
            // The parameter is named after the entity in lower case, e.g. "location" for Location;
            // this changes only how the lambda reads when printed.
            ParameterExpression entity = Expression.Parameter(typeof(TEntity), EntityName.ToLowerInvariant());
            // Builds entity => entity.<ID property> == entityID, e.g. location =>
            // location.LocationID == 7. The constant is typed as TEntityID, and Expression.Equal
            // throws when that type does not match the property's type exactly. PropertyOrField
            // throws when the name from the attribute or the default convention does not exist on
            // TEntity.
            Expression<Func<TEntity, bool>> filter = Expression.Lambda<Func<TEntity, bool>>(
                Expression.Equal(Expression.PropertyOrField(entity, EntityIDPropertyName), Expression.Constant(entityID, typeof(TEntityID))), entity);

            // The filter goes to the repository as an expression tree; the null check below covers
            // the case where no entity matches.
            TEntity entityModel = await _container.Repository.SingleOrDefaultAsync(filter);

            // Null passes through without mapping, so callers get a null DTO for an unknown ID.
            return entityModel == null ? null : DataModelMappingConfiguration.CurrentMapper.Map<TEntityDTO>(entityModel);
        }

        /// <summary>
        /// The sort is a function applied to the query, so its text cannot be read from it; the
        /// caller supplies a separate generator for that text.
        /// </summary>
        public async Task<QueryResultsContainer<TEntityDTO>> QueryEntityDTOCollectionAsync(
            Expression<Func<TEntity, bool>> entityfilterCommandExpression,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> entitySortingCommandExpression,
            Func<string> entitySortingCommandExpressionTextGeneratorFunc)
        {
            List<TEntity> entityModels = await _container.Repository.SelectListAsync(entityfilterCommandExpression, entitySortingCommandExpression);
            // The list is mapped as a whole; an empty entity list maps to an empty DTO list.
            List<TEntityDTO> dtos = DataModelMappingConfiguration.CurrentMapper.Map<List<TEntityDTO>>(entityModels);

            // Wraps the DTOs as full, unpaged results. The cast to Expression selects the
            // text-generating extension; either text is null when its filter or generator is null.
            return QueryResultsContainer<TEntityDTO>.CreateForFullResultsQuery(dtos,
                ((Expression)entityfilterCommandExpression)?.GenerateTextRepresentation(),
                entitySortingCommandExpressionTextGeneratorFunc?.Invoke());
        }

        public void Dispose()
        {
            // Only the first call disposes; the null check covers a container that was never
            // supplied.
            if (!_isDisposed)
            {
                _container?.Dispose();
                _isDisposed = true;
            }
        }
    }
}
