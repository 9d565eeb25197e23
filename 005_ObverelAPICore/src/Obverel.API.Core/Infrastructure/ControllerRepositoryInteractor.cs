/*
 * Holds the repository an interactor works against and routes repository use through delegates, so
 * derived classes run queries and actions without reaching the property directly. Queries may
 * target another repository of the same entity type; actions always use the stored one.
 */
using System;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace ObveRel.API.Core.Infrastructure
{
    /// <summary>
    /// Base of the interactors that read one entity type through its repository.
    /// </summary>
    public abstract class ControllerRepositoryInteractor<TEntity> where TEntity : Entity
    {
        protected ControllerRepositoryInteractor(IRepositoryAsync<TEntity> repository)
        {
            CurrentRepository = repository;
        }

        protected IRepositoryAsync<TEntity> CurrentRepository { get; }

        /// <summary>
        /// The repository is passed in, so a query can run against one other than the stored
        /// repository.
        /// </summary>
        protected TResult PerformRepositoryQuery<TResult>(IRepositoryAsync<TEntity> repository, Func<IRepositoryAsync<TEntity>, TResult> query) => query(repository);

        protected TResult PerformRepositoryQuery<TResult>(Func<IRepositoryAsync<TEntity>, TResult> query) => PerformRepositoryQuery(CurrentRepository, query);

        protected void PerformRepositoryAction(Action<IRepositoryAsync<TEntity>> action) => action(CurrentRepository);
    }
}
