/*
 * Bundles the repository, the calling user's execution context and the license for the query
 * operations, and owns the repository's lifetime. The properties are set once in the constructor;
 * Dispose is the only member that acts, passing disposal to the repository one time.
 */
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Security;

namespace Obverel.BusinessLogic
{
    /// <summary>
    /// The dependencies handed to <see cref="EntityQueryOperations{TEntity, TEntityID, TEntityDTO}"/>; disposing it disposes the repository.
    /// </summary>
    public class EntityQueryOperationsDependencyContainer<TEntity> : IEntityQueryOperationsDependencyContainer<TEntity>
        where TEntity : Entity
    {
        private bool _isDisposed;

        /// <summary>
        /// All three arguments are stored without checks, so any of them may be null.
        /// </summary>
        public EntityQueryOperationsDependencyContainer(IRepositoryAsync<TEntity> repository, UserExecutionContext userExecutionContext, IApplicationLicense applicationLicense)
        {
            Repository = repository;
            UserExecutionContext = userExecutionContext;
            ApplicationLicense = applicationLicense;
        }

        public UserExecutionContext UserExecutionContext { get; }

        public IRepositoryAsync<TEntity> Repository { get; }

        public IApplicationLicense ApplicationLicense { get; }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                // Only the repository is released, and a null one is skipped; the license and the
                // user context are left alone.
                Repository?.Dispose();
                _isDisposed = true;
            }
        }
    }
}
