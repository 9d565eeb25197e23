/*
 * Static helpers over an IRepositoryAsync: an existence check, a fetch of the entity matching a
 * filter, and a fetch whose result is mapped to another type with AutoMapper. Both fetch helpers
 * go through ForEntityAsync, so they share one lookup call and differ only in whether the entity
 * is mapped.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;

using AutoMapper;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

using IMapper = AutoMapper.IMapper;

namespace Obverel.API.Data.Models.Generic {
    public static class Query {
        #region Asynchronous

        #region For Abstractions

        public static async Task<bool> DoesExistAsync<TEntity>(IRepositoryAsync<TEntity> repository, Expression<System.Func<TEntity, bool>> entityFilterExpression) where TEntity : Entity {
            return await repository.ExistsAsync(entityFilterExpression);
        }

        public static async Task<TEntity> FetchWithFilterAsync<TEntity>(IRepositoryAsync<TEntity> repository, Expression<System.Func<TEntity, bool>> entityFilterExpression) where TEntity : Entity {
            return await ForEntityAsync(repository, entityFilterExpression);
        }

        /// <summary>
        /// Maps whatever ForEntityAsync returns, including the default value when nothing matches,
        /// so the result for a missing entity depends on how the mapper handles a null source.
        /// </summary>
        public static async Task<TResult> FetchAndMapAsync<TEntity, TResult>(IRepositoryAsync<TEntity> repository, IMapper mapper, Expression<System.Func<TEntity, bool>> entityFilterExpression) where TEntity : Entity {
            var matchingEntity = await ForEntityAsync(repository, entityFilterExpression);

            return mapper.Map<TResult>(matchingEntity);
        }

        /// <summary>
        /// Single lookup path for both fetch helpers, through the repository's
        /// SingleOrDefaultAsync.
        /// </summary>
        private static async Task<TEntity> ForEntityAsync<TEntity>(IRepositoryAsync<TEntity> repository, Expression<System.Func<TEntity, bool>> entityFilterExpression) where TEntity : Entity {
            return await repository.SingleOrDefaultAsync(entityFilterExpression);
        }

        #endregion

        #endregion
    }
}
