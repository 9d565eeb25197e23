/*
 * Defines a generic query contract in two parts. A disposable container supplies the user context,
 * repository and license for one entity type. The operations fetch one DTO by an ID of any type,
 * or a filtered and sorted DTO collection.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.DataModels.DTOs;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Security;
using ObveRel.Common;

namespace Obverel.BusinessLogic
{
    public interface IEntityQueryOperationsDependencyContainer<TEntity> : IDisposable where TEntity : Entity
    {
        UserExecutionContext UserExecutionContext { get; }

        IRepositoryAsync<TEntity> Repository { get; }

        IApplicationLicense ApplicationLicense { get; }
    }

    public interface IEntityQueryOperations<TEntity, TEntityID, TEntityDTO> : IDisposable
       where TEntity : Entity
       where TEntityDTO : DTOBase
    {
        Task<TEntityDTO> FetchEntityDTOForEntityIDAsync(TEntityID entityID);

        /// <summary>
        /// The filter is an expression tree over entities, and sorting is a function applied to an
        /// IQueryable. A separate function gives the sort as text.
        /// </summary>
        Task<QueryResultsContainer<TEntityDTO>> QueryEntityDTOCollectionAsync(
            Expression<Func<TEntity, bool>> entityfilterCommandExpression,
            Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> entitySortingCommandExpression, 
            Func<string> entitySortingCommandExpressionTextGeneratorFunc);
    }
}
