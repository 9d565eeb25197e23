/*
 * Extends the synchronous repository contract with task-returning versions of its inserts,
 * updates, deletes, lookups, counts and selects. It also adds raw SQL execution, stored-procedure
 * calls and a retry wrapper for transactional work. The XML result-set overloads come in two
 * kinds: some return StoredProcedureExecutionResults of string, and the others also take an
 * XmlSerializer and an element name and return results of TResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Repository;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// Generic repository of one entity type (asynchronous members), implemented by <see cref="Repository{TEntity}"/>.
    /// </summary>
    public interface IRepositoryAsync<TEntity> : IRepository<TEntity> where TEntity : Entity {
        Task InsertRangeAsync(IEnumerable<TEntity> entities);

        Task InsertRangeAndSaveAsync(IEnumerable<TEntity> entities);

        Task InsertAsync(TEntity entity);

        Task InsertAndSaveAsync(TEntity entity);

        Task UpdateAsync(TEntity entity);

        Task UpdateAndSaveAsync(TEntity entity);

        Task DeleteAsync(TEntity entity);

        Task DeleteAndCommitAsync(TEntity entity);

        /// <summary>
        /// Returns Task of bool, unlike the entity overload, which returns a plain Task. The params
        /// key values have the same shape as those of FindAsync.
        /// </summary>
        Task<bool> DeleteAsync(params object[] keyValues);

        /// <summary>
        /// The cancellation token comes before the key values because a params array must be the
        /// last parameter.
        /// </summary>
        Task<bool> DeleteAsync(CancellationToken cancellationToken, params object[] keyValues);

        Task<TEntity> FindAsync(params object[] keyValues);

        Task<TEntity> FindAsync(CancellationToken cancellationToken, params object[] keyValues);

        Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> query = null);

        Task<TEntity> SingleOrDefaultAsync(Expression<Func<TEntity, bool>> query = null);

        Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> filter);

        /// <summary>
        /// The count is a long, so results above int.MaxValue still fit. Passing no query is
        /// allowed because it defaults to null.
        /// </summary>
        Task<long> LongCountAsync(Expression<Func<TEntity, bool>> query = null);

        /// <summary>
        /// Takes the same parameters as the synchronous Select, but the result is a List, which
        /// holds the rows in memory once the task completes.
        /// </summary>
        Task<List<TEntity>> SelectListAsync(Expression<Func<TEntity, bool>> query = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, List<Expression<Func<TEntity, object>>> includes = null, int? pageIndex = null, int? pageSize = null);

        Task<List<TEntity>> SelectListAsync(IQueryable<TEntity> query);

        /// <summary>
        /// The page argument here is named page, while SelectListAsync names it pageIndex. Callers
        /// using named arguments must pick the name that matches the method.
        /// </summary>
        Task<IEnumerable<TEntity>> SelectAsync(Expression<Func<TEntity, bool>> query = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, List<Expression<Func<TEntity, object>>> includes = null, int? page = null, int? pageSize = null);

        Task<string> FetchParameterValueAsync(string parameterName);

        Task ExecuteAsync(string sqlQuery, params object[] parameters);

        Task<IEnumerable<TResult>> ExecuteSQLQueryAsync<TResult>(string sqlQuery, params object[] parameters);

        Task<StoredProcedureExecutionResults<string>> ExecuteXMLResultSetStoredProcedureAsync(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions);

        Task<StoredProcedureExecutionResults<string>> ExecuteXMLResultSetStoredProcedureAsync(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions);

        /// <summary>
        /// Adds an XmlSerializer and an element name to the string-returning overload, and the
        /// results are typed as TResult.
        /// </summary>
        Task<StoredProcedureExecutionResults<TResult>> ExecuteXMLResultSetStoredProcedureAsync<TResult>(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions, XmlSerializer xmlSerializer, string elementName);

        Task<StoredProcedureExecutionResults<TResult>> ExecuteXMLResultSetStoredProcedureAsync<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions, XmlSerializer xmlSerializer, string elementName);

        /// <summary>
        /// The retry limit defaults to 1 and the delay to 100 milliseconds. Taking a Func that
        /// returns a task, rather than a task, lets each attempt call the delegate again instead of
        /// awaiting a task that already ran.
        /// </summary>
        Task<TResult> ExecuteTransactionWithRetryLoopAsync<TResult>(Func<Task<TResult>> transactionOperationDelegateAsync, int transactionOperationRetryLimit = 1, int transactionOperationRetryDelayInMilliseconds = 100);

        Task<StoredProcedureExecutionResults<TResult>> ExecuteStoredProcedureAsync<TResult>(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions, bool isXMLResultSet = false);

        Task<StoredProcedureExecutionResults<TResult>> ExecuteStoredProcedureAsync<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions);

        Task<StoredProcedureExecutionResultsBase> ExecuteStoredProcedureWithoutResultsetAsync(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions);
    }
}
