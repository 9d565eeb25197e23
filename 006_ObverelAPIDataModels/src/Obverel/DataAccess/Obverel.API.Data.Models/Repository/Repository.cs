using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.Domain.Common;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Common.Infrastructure;
using Dapper;
using LinqKit;
using LinqKit.Core;
using Microsoft.Extensions.Logging;
using System.Transactions;
using System.Xml.Linq;
using System.Runtime.Caching;
using Obverel.API.Data.Models.CacheManagement;
using System.Collections.Concurrent;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Threading;

namespace Obverel.API.Data.Models.Repository
{
    /// <summary>
    /// Generic repository class implementing repository pattern
    /// </summary>
    /// <typeparam name="TEntity">Entity type tracked by this repository</typeparam>
    public class Repository<TEntity> : IRepositoryAsync<TEntity> where TEntity : Entity
    {
        #region Constants

        /// <summary>
        /// 1205 is the only SQL Server error number that ExecuteTransactionWithRetryLoopAsync
        /// retries.
        /// </summary>
        private const int _sqlExecutionErrorCodeForDeadlock = 1205;
        private const string _cacheKeyPrefixForCachedStoredProcedureParameterRetrieval = "Cache-Key-For-RetrieveStoredProcedureParameters-For-";
        private const string _exceptionMessageWhenStoredProcedureNameIsNullEmptyOrWhitespace = "The storedProcedureName parameter must be non-null, non-empty.";

        #endregion

        #region Fields

        /// <summary>
        /// A static field of a generic class is initialized once per closed type. Each TEntity
        /// therefore reads the setting when its type is first used, and later changes to the
        /// setting are not picked up.
        /// </summary>
        private static readonly string _sqlCommandTextForQueryToRetrieveStoredProcedureParameters = string.Concat(CommonSettings.Default.GetStoredProcedureParametersStoredProcedureName, " @StoredProcedureName");

        private readonly string _connectionString;
        private readonly IDataContextAsync _dataContext;
        private readonly DbSet<TEntity> _dbSet;
        private readonly IUnitOfWorkAsync _unitOfWork;
        private readonly IDbCommandInterceptor _commandInterceptor;
        private readonly ILogger<IRepository<TEntity>> _logger;

        private bool _isDisposed;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the context as an IDataContextAsync instance.
        /// </summary>
        public IDataContextAsync DataContext
        {
            get { return _dataContext; }
        }

        /// <summary>
        /// Gets the unit of work as an IUnitOfWorkAsync instance.
        /// </summary>
        public IUnitOfWorkAsync UnitOfWork
        {
            get { return _unitOfWork; }
        }

        /// <summary>
        /// Gets the command interceptor to log generated SQL.
        /// </summary>
        public IDbCommandInterceptor CommandInterceptor
        {
            get { return _commandInterceptor; }
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        public ILogger<IRepository<TEntity>> Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        public string ConnectionString
        {
            get { return _connectionString; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Repository{TEntity}"/> class.
        /// </summary>
        /// <param name="unitOfWork">IUnitOfWorkAsync instance to use for database access.</param>
        /// <param name="commandInterceptor">IDbCommandInterceptor instance for command logging.</param>
        /// <param name="logger">ILogger instance for diagnostic output logging.</param>
        public Repository(IUnitOfWorkAsync unitOfWork, 
                          IDbCommandInterceptor commandInterceptor, 
                          ILogger<Repository<TEntity>> logger)
        {
            // Store references to injected dependencies
            _unitOfWork = unitOfWork;
            // unitOfWork must not be null, since its DataContext is read here. A null data context
            // is allowed at this point, but it leaves the connection string and _dbSet unset.
            _dataContext = unitOfWork.DataContext;
            if ((_dataContext != null) && (_dataContext.Database != null) && (_dataContext.Database.Connection != null))
            {
                // Extract database connection string from data context
                _connectionString = _dataContext.Database.Connection.ConnectionString;
            }

            // Set up command interception, if appropriate
            _commandInterceptor = commandInterceptor;
            _logger = logger;
            if (_commandInterceptor != null)
            {
                // DbInterception is global to the application domain. While installed, the
                // interceptor sees commands from every context, not just this repository's.
                if (CommonSettings.Default.EnableDatabaseCommandInterception)
                {
                    // Install interceptor instance, if not explicitly disabled via app setting
                    DbInterception.Add(commandInterceptor);
                }
            }

            // Create DbSet instance for current entity
            if (_dataContext is DbContext dbContext)
            {
                // When the data context is not a DbContext, _dbSet stays null. Every member that
                // touches the set, including the insert, update, delete, find and query methods,
                // then fails with NullReferenceException.
                _dbSet = dbContext.Set<TEntity>();
            }
        }
		#endregion

		#region Private Helper Methods

        /// <summary>
        /// Updates tables containing administrative audit logs for delete operations.
        /// </summary>
        /// <param name="tableName">Table name of the record being deleted.</param>
        /// <param name="rowKey">Primary key value of the record being deleted.</param>
        /// <param name="initiatingUserId">Id of user making the delete request.</param>
        protected void UpdateAdminAuditLogsForDeleteWithInitiatingUser(string tableName, object rowKey, string initiatingUserId)
        {
            // The dictionary keys have no "@" prefix and are matched to the procedure's parameters
            // without regard to case. Options from CreateNonEnlistingUnitOfWorkOptions are passed
            // so the call follows the enlistment rule in
            // WasTransactionStartedForCurrentUnitOfWork.
            ExecuteStoredProcedureWithoutResultset(
                "spAdminAuditHistory_SetInitiatingUserIdForDelete",
                new Dictionary<string, object>
                {
                    { "initiatingUserId", initiatingUserId },
                    { "changedTable", tableName },
                    { "rowKey", rowKey }
                },
                UnitOfWorkOptions.CreateNonEnlistingUnitOfWorkOptions());
        }

        /// <summary>
        /// Synchronizes the desired entity object state to the data context.
		/// </summary>
		/// <param name="entity">The target entity whose state will be synchronized.</param>
		/// <param name="entityObjectState">The desired entity state to assign.</param>
		/// <returns>Awaitable task.</returns>
		private Task SynchronizeEntityObjectStateInDataContextAsync(TEntity entity, ObjectState entityObjectState)
        {
            ChangeEntityObjectStateAndAttachToDbSet(entity, entityObjectState);
            
            // Synchronize data context with desired entity state
            _dataContext.SyncObjectState(entity);
            // The work is entirely synchronous, so an already completed task is returned and no
            // I/O happens.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Synchronizes the desired entity object state to the data context, committing the change to the database.
		/// </summary>
		/// <param name="entity">The target entity whose state will be synchronized.</param>
		/// <param name="entityObjectState">The desired entity state to assign.</param>
		/// <returns>Awaitable task.</returns>
		private async Task CommitEntityChangesInDataContextAsync(TEntity entity, ObjectState entityObjectState)
        {
            ChangeEntityObjectStateAndAttachToDbSet(entity, entityObjectState);
            
            // Persist data context changes
            await _dataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Synchronizes the desired entity object state to the data context, committing the change to the database.
        /// </summary>
        /// <param name="entity">The target entity whose state will be synchronized.</param>
        /// <param name="entityObjectState">The desired entity state to assign.</param>
        private void CommitEntityChangesInDataContext(TEntity entity, ObjectState entityObjectState)
        {
            // A failing SaveChanges leaves the entity attached with its new state, so a later save
            // on the same context retries it.
            ChangeEntityObjectStateAndAttachToDbSet(entity, entityObjectState);

            // Persist data context changes
            _dataContext.SaveChanges();
        }

        /// <summary>
        /// Changes the object state of the given entity instance and attaches the object to its data set.
        /// </summary>
        /// <param name="entity">The target entity whose state will be synchronized.</param>
        /// <param name="entityObjectState">The desired entity state to assign.</param>
        private void ChangeEntityObjectStateAndAttachToDbSet(TEntity entity, ObjectState entityObjectState)
        {
            ((IObjectState)entity).ObjectState = entityObjectState;

            // Attach object to data set
            _dbSet.Attach(entity);
        }

        /// <summary>
        /// Synchronizes the desired entity object state to the data context.
        /// </summary>
        /// <param name="entity">The target entity whose state will be synchronized.</param>
        /// <param name="entityObjectState">The desired entity state to assign.</param>
        private void SynchronizeEntityObjectStateInDataContext(TEntity entity, ObjectState entityObjectState)
        {
            ChangeEntityObjectStateAndAttachToDbSet(entity, entityObjectState);

            // Synchronize data context with desired entity state
            _dataContext.SyncObjectState(entity);
        }
        #endregion

        #region Public Class Methods

        /// <summary>
        /// Inserts the entities into the data context.
		/// </summary>
        /// <param name="entities">The entities to insert.</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task InsertRangeAsync(IEnumerable<TEntity> entities)
        {
            // Iterate through entities, inserting each into data context (asynchronously)
            foreach (var entity in entities)
            {
                // Entities are marked Added one at a time in enumeration order. Nothing is saved,
                // and a failure partway leaves the earlier entities marked in the context.
                await InsertAsync(entity);
            }
        }

        /// <summary>
        /// Inserts the entities into the data context and persists changes to the database.
		/// </summary>
        /// <param name="entities">The entities to insert.</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task InsertRangeAndSaveAsync(IEnumerable<TEntity> entities)
        {
            // Iterate through entities, inserting each into the data context (asynchronously, synchronizing without commit)
            foreach (var entity in entities)
            {
                // All entities are marked first and saved together in one SaveChangesAsync. Entity
                // Framework wraps that save in its own transaction when no other transaction is
                // active, so a failed insert writes none of them.
                await InsertAsync(entity);
            }

            // Persist all changes in the data context to the database
            await _dataContext.SaveChangesAsync();
        }

        /// <summary>
        /// Inserts the specified entity into the data context (asynchronously).
		/// </summary>
        /// <param name="entity">The entity to insert.</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task InsertAsync(TEntity entity)
        {
            await SynchronizeEntityObjectStateInDataContextAsync(entity, ObjectState.Added);
        }

        /// <summary>
        /// Inserts the specified entity into the data context and persists the change to the database (asynchronously).
		/// </summary>
        /// <param name="entity">The entity to insert.</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task InsertAndSaveAsync(TEntity entity)
        {
            await CommitEntityChangesInDataContextAsync(entity, ObjectState.Added);
        }
        
        /// <summary>
        /// Updates the specified entity in the data context (asynchronously).
		/// </summary>
        /// <param name="entity">The entity to update.</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task UpdateAsync(TEntity entity)
        {
            await SynchronizeEntityObjectStateInDataContextAsync(entity, ObjectState.Modified);
        }

		/// <summary>
		/// Updates the specified entity in the data context and persists the change to the database (asynchronously).
		/// </summary>
		/// <param name="entity">The entity to update.</param>
		/// <returns>Awaitable task.</returns>
		public virtual async Task UpdateAndSaveAsync(TEntity entity)
        {
            await CommitEntityChangesInDataContextAsync(entity, ObjectState.Modified);
        }

        /// <summary>
        /// Deletes the entity instance with the given entity key (asynchronously) in the data context.
        /// </summary>
        /// <param name="entity">Entity instance to delete</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task DeleteAsync(TEntity entity)
        {
            await SynchronizeEntityObjectStateInDataContextAsync(entity, ObjectState.Deleted);
        }

        /// <summary>
        /// Deletes the entity instance with the given entity key (asynchronously) in the data context, persisting the change to the database.
		/// </summary>
		/// <param name="entity">Entity instance to delete</param>
		/// <returns>Awaitable task.</returns>
		public virtual async Task DeleteAndCommitAsync(TEntity entity)
        {
            await CommitEntityChangesInDataContextAsync(entity, ObjectState.Deleted);
        }

        /// <summary>
        /// Deletes the entity instance with the given entity key (asynchronously).
        /// </summary>
        /// <param name="keyValues">Primary key of entity instance to delete</param>
		/// <returns>Boolean indicating result of the operation.</returns>
		public virtual async Task<bool> DeleteAsync(params object[] keyValues)
        {
            return await DeleteAsync(CancellationToken.None, keyValues);
        }

        /// <summary>
        /// Deletes the entity instance with the given entity key (asynchronously).
        /// </summary>
        /// <param name="cancellationToken">Passing CancellationToken.None is the same as overload without using cancellationToken</param>
		/// <param name="keyValues">Primary key of entity instance to delete</param>
		/// <returns>Boolean indicating result of the operation.</returns>
		public virtual async Task<bool> DeleteAsync(CancellationToken cancellationToken, params object[] keyValues)
        {
            // Find checks entities the context already tracks before querying. A key that is
            // already tracked is therefore found without a database round trip.
            TEntity entity = await FindAsync(cancellationToken, keyValues);
            if (entity == null)
            {
                // A missing key returns false instead of throwing.
                return false;
            }

            _dbSet.Attach(entity);
            _dbSet.Remove(entity);
            // Only the change tracker is updated. The row is removed when the caller saves the
            // data context.
            return true;
        }
        
        /// <summary>
        /// Finds the entity instance with the given entity key (asynchronously).
		/// </summary>
        /// <param name="keyValues">The entity key value(s) to find.</param>
        /// <returns>Entity instance fetched from the database having the given key.</returns>
        public virtual async Task<TEntity> FindAsync(params object[] keyValues)
        {
            // The key values must be given in the order of the entity's key properties. A key that
            // is not found returns null.
            return await _dbSet.FindAsync(keyValues);
        }

        /// <summary>
        /// Finds the entity instance with the given entity key (asynchronously).
		/// </summary>
        /// <param name="cancellationToken">Passing CancellationToken.None is the same as overload without using cancellationToken.</param>
        /// <param name="keyValues">The entity key value(s) to find.</param>
        /// <returns>Entity instance fetched from the database having the given key.</returns>
        public virtual async Task<TEntity> FindAsync(CancellationToken cancellationToken, params object[] keyValues)
        {
            return await _dbSet.FindAsync(cancellationToken, keyValues);
        }

        /// <summary>
        /// Fetches the first entity satisfying the provided filter from the database, ignoring the change tracker.
		/// </summary>
        /// <param name="query">The LINQ filter expression.</param>
        /// <returns>The first entity that matches the filter expression.  If no entity is found that matches, the return value is null.</returns>
        public virtual async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> query = null)
        {
            if (query != null)
            {
                return await _dbSet.FirstOrDefaultAsync(query);
            }
            else
            {
                // With no ORDER BY, which row is first is not defined by the database and can
                // change between executions.
                return await _dbSet.FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Fetches the sole entity satisfying the provided filter from the database, ignoring the change tracker.
        /// </summary>
        /// <param name="query">The LINQ filter expression.</param>
        /// <returns>The sole entity that matches the filter expression.  If no entity is found that matches, the return value is null.</returns>
        public virtual async Task<TEntity> SingleOrDefaultAsync(Expression<Func<TEntity, bool>> query = null)
        {
            if (query != null)
            {
                // When more than one row matches, SingleOrDefault throws InvalidOperationException
                // instead of picking one. No match returns null.
                return await _dbSet.SingleOrDefaultAsync(query);
            }
            else
            {
                return await _dbSet.SingleOrDefaultAsync();
            }
        }

        /// <summary>
        /// Determines whether an entity exists in the database satisfying the provided filter (asynchronously), ignoring the change tracker.
        /// If no filter is provided, determines whether any entity exists in the database (asynchronously).
		/// </summary>
        /// <param name="filter">The LINQ filter expression.</param>
        /// <returns>Boolean value indicating whether an entity satisfying the provided filter exists in the database.  If no filter is provided, returns a flag indicating whether any entity exists in the database.</returns>
        public virtual async Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> filter)
        {
            if (filter != null)
            {
                return await _dbSet.AnyAsync(filter);
            }
            else
            {
                return await _dbSet.AnyAsync();
            }
        }

        /// <summary>
        /// Fetches the "long" count of results satisfying the provided query filter from the database using a query having the
        /// same context configuration as the repository, ignoring the change tracker.
        /// If no query filter specified, retrieves the total count of results in the database using a query having the same context configuration as the repository.
        /// </summary>
        /// <param name="query">[Optional]  An optional query filter to use to determine the result count.</param>
        /// <returns>Specifies the "long count" of results for the given query from the database. If no query is provided, returns the count of results for a query comprised of all records in the database matching the repository's initial context configuration.</returns>
        public virtual async Task<long> LongCountAsync(Expression<Func<TEntity, bool>> query = null)
        {
            long result;

            if (query != null)
            {
                result = await _dbSet.LongCountAsync(query);
            }
            else
            {
                result = await _dbSet.LongCountAsync();
            }

            return result;
        }

        /// <summary>
        /// Gets a list of entities based on the specified criteria.
		/// </summary>
        /// <param name="query">The query filter.</param>
        /// <param name="orderBy">A function to order the list results.</param>
        /// <param name="includes">Strong type include list.</param>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>List of entities.</returns>
        public virtual async Task<List<TEntity>> SelectListAsync(Expression<Func<TEntity, bool>> query = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, List<Expression<Func<TEntity, object>>> includes = null, int? pageIndex = null, int? pageSize = null)
        {
            var result = await SelectAsync(query, orderBy, includes, pageIndex, pageSize);
            // SelectAsync materializes with ToListAsync, so the as-cast yields that same list.
            return result == null ? null : result as List<TEntity>;
        }

        /// <summary>
        /// List select async.
        /// </summary>
        /// <param name="query">IQueryable query.</param>
        /// <returns>List of entities.</returns>
        public virtual async Task<List<TEntity>> SelectListAsync(IQueryable<TEntity> query)
        {
            return await query.ToListAsync();
        }

        /// <summary>
        /// Gets a collection of entities based on the specified criteria (asynchronously).
		/// </summary>
        /// <param name="query">The query filter.</param>
        /// <param name="orderBy">A function to order the list results.</param>
        /// <param name="includes">Strong type includes list.</param>
        /// <param name="page">The page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>Collection of entities.</returns>
        public virtual async Task<IEnumerable<TEntity>> SelectAsync(Expression<Func<TEntity, bool>> query = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, List<Expression<Func<TEntity, object>>> includes = null, int? page = null, int? pageSize = null)
        {
            // Select builds the query, and ToListAsync runs it as a single round trip.
            return await Select(query, orderBy, includes, page, pageSize).ToListAsync();
        }

        /// <summary>
        /// Gets a specified parameter property.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        public virtual async Task<string> FetchParameterValueAsync(string parameterName)
        {
            string result = null;
            string query = "SELECT [ParameterValue] FROM [dbo].[Parameters] WHERE [Parameter] = @parameterName";

            using (SqlConnection connection = new SqlConnection(DataContext.Database.Connection.ConnectionString))
            {
                using (var cmd = new SqlCommand(query, connection))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // A null name is sent as an empty string, because AddWithValue with a null
                    // value leaves the parameter unsent and the query would fail.
                    cmd.Parameters.AddWithValue("@parameterName", parameterName ?? string.Empty);
                    await connection.OpenAsync();
                    object scalarResult = await cmd.ExecuteScalarAsync();
                    // Both no row (null) and a NULL column value (DBNull) return null.
                    if ((scalarResult != null) && (scalarResult != DBNull.Value))
                    {
                        // A value that is not a string also comes back as null because of the
                        // as-cast.
                        result = scalarResult as string;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An executive method allowing query execution through the DBContext.
        /// </summary>
        /// <param name="sqlQuery">A SQL command to execute.</param>
        /// <param name="parameters">Parameters used in the query, if any exist.</param>
        /// <returns>Awaitable task.</returns>
        public virtual async Task ExecuteAsync(string sqlQuery, params object[] parameters)
        {
            await DataContext.Database.ExecuteSqlCommandAsync(sqlQuery, parameters);
        }
		
		/// <summary>
		/// An executive SELECT method allowing query execution through the DBContext.
		/// Use this method only for SELECTs which return a single scalar value.  Otherwise, use the ExecuteSQLQueryAsync overload.
		/// </summary>
		/// <param name="sqlQuery">A SELECT SQL query to execute.</param>
		/// <param name="parameters">Parameters used in the query.</param>
		/// <returns>Scalar result.</returns>
		public virtual TResult ExecuteScalar<TResult>(string sqlQuery, params object[] parameters)
		{
			// No row returns default(TResult), for example 0 for int and null for reference types.
			return DataContext.Database.SqlQuery<TResult>(sqlQuery, parameters).FirstOrDefault();
		}
		
		/// <summary>
		/// An executive SELECT method allowing query execution through Dapper.
		/// Use this method only for SELECTs which return a single scalar value.  Otherwise, use the ExecuteSQLQueryAsync overload.
		/// </summary>
		/// <param name="sqlQuery">A SELECT SQL query to execute.</param>
		/// <param name="parameters">Parameters used in the query.</param>
		/// <returns>Scalar result.</returns>
		public virtual TResult ExecuteScalar<TResult>(string sqlQuery, object parameters)
		{
			// Dapper opens and closes the context's connection itself when it is closed. A call
			// with exactly one extra non-array argument binds to this overload instead of the
			// params overload above, because a match in normal form beats the expanded params
			// form. For example, ExecuteScalar<int>(sql, new { Id = 5 }) binds the Id property as
			// @Id.
			return DataContext.Database.Connection.ExecuteScalar<TResult>(sqlQuery, parameters);
		}

		/// <summary>
		/// An executive method allowing query execution through the DBContext, asynchronously.
		/// </summary>
		/// <param name="sqlQuery">A SQL command to execute.</param>
		/// <param name="parameters">Parameters used in the query, if any exist.</param>
		/// <returns>The result of the operation.</returns>
		public virtual async Task<IEnumerable<TResult>> ExecuteSQLQueryAsync<TResult>(string sqlQuery, params object[] parameters)
        {
            // The rows are read in full before returning, so the reader is closed when the task
            // completes.
            return await DataContext.Database.SqlQuery<TResult>(sqlQuery, parameters).ToListAsync();
        }

        /// <summary>
        /// Retrieves the associated cached DataTable instance, first generating and inserting it into the cache if needed.
        /// The cached copy expires ten minutes after it was created.
		/// </summary>
        /// <param name="dataTableName">The name of the DataTable.</param>
        /// <param name="dataTableGenerator">The delegate which generates the target DataTable instance.  Only invoked  whenever a cached copy was not previously created for this data table.</param>
        /// <returns>Cloned copy of the target DataTable instance.</returns>
        public virtual DataTable GetDataTable(string dataTableName, Func<DataTable> dataTableGenerator)
        {
            // This check comes before building the cache key, so an empty or whitespace-only name
            // can never create a shared cache entry.
            Throw.IfIsNullEmptyOrWhiteSpace(dataTableName, "The dataTableName parameter must be non-null, non-empty.");
            
            // The generator runs only when the key is missing from the cache. Keys are
            // "Cache-Key-for-DataTable-" followed by the exact name, case included.
            DataTable dataTable = CacheManagement.CacheManagement.RetrieveFromCacheUsingLazyInitializer(string.Concat("Cache-Key-for-DataTable-", dataTableName),
                dataTableGenerator, 
                CacheManagement.CacheManagement.GenerateCacheItemPolicyForAbsoluteExpiration(CacheManagement.CacheManagement.TenMinuteCacheExiprationGenerator(), CacheItemPriority.Default));

            // DataTable.Clone copies the schema and constraints but no rows. Callers therefore
            // receive an empty table shaped like the cached one, and the cached instance itself is
            // never handed out.
            if (dataTable != null)
            {
                // Clone the DataTable prior to returning it
                dataTable = dataTable.Clone();
			}

            return dataTable;
        }

        /// <summary>
        /// Gets the validation results for the entity.
        /// </summary>
        /// <param name="entity">Entity for which to validate.</param>
        public virtual EntityValidationResults Validate(TEntity entity)
        {
            EntityValidationResults entityValidationResults = new EntityValidationResults();
            // The original state is recorded so the Add below can be undone. Add switches the
            // entry to Added, which is what makes GetValidationResult run the entity's validation
            // rules.
            System.Data.Entity.EntityState originalEntityState = DataContext.DbContext.Entry(entity).State;
            _dbSet.Add(entity);
            DbEntityValidationResult dataContextEntityValidationResult = DataContext.DbContext.Entry(entity).GetValidationResult();
            // Restoring the recorded state undoes the Add. An entity that was Detached before the
            // call is detached again, and a tracked entity returns to its earlier Unchanged,
            // Modified or Deleted state.
            DataContext.DbContext.Entry(entity).State = originalEntityState;
            if (!dataContextEntityValidationResult.IsValid)
            {
                entityValidationResults.IsValid = false;

                // The capacity is the exact error count, and IsValid keeps its default whenever
                // validation passes.
                List<EntityValidationError> entityValidationErrors = new List<EntityValidationError>(dataContextEntityValidationResult.ValidationErrors.Count);
                entityValidationErrors.AddRange(dataContextEntityValidationResult.ValidationErrors.Select(validationError => new EntityValidationError()
                {
                    PropertyName = validationError.PropertyName,
                    ErrorMessage = validationError.ErrorMessage
                }));

                entityValidationResults.ValidationErrors = entityValidationErrors;
            }

            return entityValidationResults;
        }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// Finds an entity with the given primary key values.
        /// If found, the entity is attached to the context and returned.
        /// If no entity is found, then null is returned.
        /// </summary>
        /// <param name="keyValues">The entity key values.</param>
        /// <returns>The entity found, or null.</returns>
        public virtual TEntity Find(params object[] keyValues)
        {
            return _dbSet.Find(keyValues);
        }

        /// <summary>
        /// Instantiates a queryable based on a raw sql query.
        /// </summary>
        /// <param name="query">Raw sql query.</param>
        /// <param name="parameters">Optional parameters.</param>
        /// <returns>An IQueryable based on the raw sql query provided.</returns>
        public virtual IQueryable<TEntity> SelectQuery(string query, params object[] parameters)
        {
            // SqlQuery on the set returns tracked entities. AsQueryable only wraps the results, so
            // further operators run in memory, not in SQL.
            return _dbSet.SqlQuery(query, parameters).AsQueryable();
        }

        /// <summary>
        /// Inserts a graph of entities into the data context the repository pattern manages.
        /// </summary>
        /// <param name="entity">Entity to check graph for inserts</param>
        public virtual void InsertGraph(TEntity entity)
        {
            _dbSet.Add(entity);
        }

        /// <summary>
        /// Inserts a range of entities with the same entity key.
        /// </summary>
        /// <param name="entities">Entities to analyze graph for added and modified objects.</param>
        public virtual void InsertGraphRange(IEnumerable<TEntity> entities)
        {
            // AddRange marks the whole graph of each entity as Added, including related objects
            // reachable from it, and does not go through the ObjectState flag.
            _dbSet.AddRange(entities);
        }

        /// <summary>
        /// Instantiates a query fluent implementation of this Repository.
        /// </summary>
        /// <returns>The instantiated query fluent implementation.</returns>
        public IQueryFluent<TEntity> Query()
        {
            return new QueryFluent<TEntity>(this);
        }

        /// <summary>
        /// Instantiates a query fluent implementation of this Repository using the provided query object.
        /// </summary>
        /// <param name="queryObject">Query object specifying query filters.</param>
        /// <returns>The instantiated query fluent implementation.</returns>
        public virtual IQueryFluent<TEntity> Query(IQueryObject<TEntity> queryObject)
        {
            return new QueryFluent<TEntity>(this, queryObject);
        }

        /// <summary>
        /// Instantiates a query fluent implementation of this Repository using the provided query expression.
        /// </summary>
        /// <param name="query">Query expression specifying query filters.</param>
        /// <returns>The instantiated query fluent implementation.</returns>
        public virtual IQueryFluent<TEntity> Query(Expression<Func<TEntity, bool>> query)
        {
            return new QueryFluent<TEntity>(this, query);
        }

        /// <summary>
        /// Returns an IQueryable collection of objects based on the underlying repository.
        /// </summary>
        /// <returns>IQueryable of entity instances.</returns>
        public IQueryable<TEntity> Queryable()
        {
            // The set is returned as is, so callers compose queries that run against the database.
            return _dbSet;
        }
        
        /// <summary>
        /// Gets a list of entities based on the specified criteria using an IQueryable Select statement.
		/// </summary>
        /// <param name="filter">The query filter.</param>
        /// <param name="orderBy">A function to order the list results.</param>
        /// <param name="includes">Strong type includes list.</param>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>An IQueryable of entity instances representing the repository, filtered by the specified filters.</returns>
        public virtual IQueryable<TEntity> Select(Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, List<Expression<Func<TEntity, object>>> includes = null, int? pageIndex = null, int? pageSize = null)
        {
            IQueryable<TEntity> query = _dbSet;

            if (includes != null)
            {
                // Each include is chained onto the previous query. An empty list leaves the query
                // unchanged.
                query = includes.Aggregate(query, (current, include) => current.Include(include));
            }

            if (orderBy != null)
            {
                // The ordering is applied before the filter and the paging, and LINQ to Entities
                // translates the combined query as a whole. When paging, an orderBy must be
                // supplied, because Entity Framework rejects Skip on input that has not been
                // sorted.
                query = orderBy(query);
            }

            if (filter != null)
            {
                // Expand comes from LinqKit. It inlines invoked sub-expressions, such as those
                // built with PredicateBuilder, so Entity Framework sees a predicate it can
                // translate to SQL.
                query = query.Where(filter.Expand());
            }

            if (pageIndex != null && pageSize != null)
            {
                // A page index of 0 is treated as the first page, so 0 and 1 return the same rows.
                // Negative indexes are not adjusted and produce a negative skip count.
                if (pageIndex == 0)
                {
                    pageIndex = 1;
                }

                // Pages are one-based. For example, pageIndex 3 with pageSize 20 skips (3 - 1) *
                // 20 = 40 rows and takes the next 20. Paging applies only when both values are
                // supplied; a single one is ignored.
                query = query.Skip((pageIndex.Value - 1) * pageSize.Value).Take(pageSize.Value);
            }
            
            return query;
        }

        /// <summary>
        /// Determines whether an entity exists presently, ignoring the change tracker and eager/lazy loading.
		/// If no filter is provided, determines whether any entity exists.
        /// </summary>
        /// <param name="filter">The LINQ filter expression.</param>
        /// <returns>Boolean value indicating whether an entity satisfying the provided filter exists.  If no filter is provided, returns a flag indicating whether any entity exists.</returns>
        public virtual bool Exists(Expression<Func<TEntity, bool>> filter)
        {
            // A null filter asks whether the table holds any row at all.
            return filter == null ? _dbSet.Any() : _dbSet.Any(filter);
        }

        /// <summary>
        /// Fetches the sole entity satisfying the provided filter from the underlying repository,
        /// ignoring the change tracker and eager/lazy loading.
        /// </summary>
        /// <param name="query">The LINQ filter expression.</param>
        /// <returns>The sole entity that matches the filter expression.  If no entity is found that matches, the return value is null.</returns>
        public TEntity SingleOrDefault(Expression<Func<TEntity, bool>> query = null)
        {
            return query == null ? _dbSet.SingleOrDefault() : _dbSet.SingleOrDefault(query);
        }

		/// <summary>
		/// Fetches the first entity satisfying the provided filter from the underlying repository,
		/// ignoring the change tracker and eager/lazy loading.
		/// </summary>
		/// <param name="query">The LINQ filter expression.</param>
		/// <returns>The first entity that matches the filter expression.  If no entity is found that matches, the return value is null.</returns>
		public TEntity FirstOrDefault(Expression<Func<TEntity, bool>> query = null)
        {
            return query == null ? _dbSet.FirstOrDefault() : _dbSet.FirstOrDefault(query);
        }
		
		/// <summary>
		/// An executive method allowing query execution through the DBContext.
		/// </summary>
		/// <param name="sqlQuery">A SQL command to execute.</param>
		/// <param name="parameters">Parameters used in the query, if any exist.</param>
		/// <returns>The result of the operation.</returns>
		public IEnumerable<TResult> ExecuteSQLQuery<TResult>(string sqlQuery, params object[] parameters)
        {
            // Results are read in full through ToList, so the caller gets a list, not a deferred
            // query.
            return DataContext.Database.SqlQuery<TResult>(sqlQuery, parameters).ToList();
        }

        /// <summary>
        /// Inserts a range of entities with the same entity key.
        /// </summary>
        /// <param name="entities">Entities to insert.</param>
        public virtual void InsertRange(IEnumerable<TEntity> entities)
        {
            foreach (var entity in entities)
            {
                // Insertion order follows the enumeration, and each entity goes through the same
                // Attach rules as Insert.
                Insert(entity);
            }
        }

        /// <summary>
        /// Inserts a bulkInsertEntity into the data context.
        /// </summary>
        /// <param name="entity">Entity to insert</param>
        public virtual void Insert(TEntity entity)
        {
            SynchronizeEntityObjectStateInDataContext(entity, ObjectState.Added);
        }

        /// <summary>
        /// Inserts a bulkInsertEntity into the data context and persists the change to the database.
        /// </summary>
        /// <param name="entity">Entity to insert</param>
        public virtual void InsertAndSave(TEntity entity)
        {
            CommitEntityChangesInDataContext(entity, ObjectState.Added);
        }

        /// <summary>
        /// Updates a bulkInsertEntity in the data context.
        /// </summary>
        /// <param name="entity">Entity to update</param>
        public virtual void Update(TEntity entity)
        {
            SynchronizeEntityObjectStateInDataContext(entity, ObjectState.Modified);
        }

		/// <summary>
		/// Updates a bulkInsertEntity in the data context and saves the updated entity to the database.
		/// </summary>
		/// <param name="entity">Entity to update</param>
		public virtual void UpdateAndSave(TEntity entity)
        {
            CommitEntityChangesInDataContext(entity, ObjectState.Modified);
        }
        
        /// <summary>
        /// Deletes the entity instance with the given entity key.
		/// This method only deletes the row and does not insert an audit into the administrative audit log tables.
        /// </summary>
        /// <param name="id">Key value of entity to delete.</param>
        public virtual void Delete(object id)
        {
            // Find bulkInsertEntity by key, mark object state as deleted
            TEntity bulkInsertEntity = _dbSet.Find(id);
            // The id must match an existing row. Otherwise Find returns null, and Delete(TEntity)
            // fails when it casts and dereferences it. Nothing is written until SaveChanges.
            Delete(bulkInsertEntity);
        }

		/// <summary>
		/// Deletes the entity instance with the given entity key, persists the change to the database and
		/// records the initiating user in the administrative audit log tables.
		/// </summary>
		/// <param name="id">Key value of entity to delete.</param>
		/// <param name="tableName">Table name of the record being deleted.</param>
		/// <param name="initiatingUserId">Id of user making the delete request.</param>
		public virtual void DeleteAndSaveByIdWithAdminAuditing(object id, string tableName, string initiatingUserId)
        {
            // The delete is saved before the audit procedure runs, so the deleted row is already
            // gone from the database when the initiating user is recorded against it.
            Delete(id);
            DataContext.SaveChanges();

            // Update the administrative audit log to reflect the actual initiating user
            UpdateAdminAuditLogsForDeleteWithInitiatingUser(tableName, id, initiatingUserId);
        }

        /// <summary>
        /// Deletes the bulkInsertEntity instance.
        /// </summary>
        /// <param name="entity">Entity to delete</param>
        public virtual void Delete(TEntity entity)
        {
            SynchronizeEntityObjectStateInDataContext(entity, ObjectState.Deleted);
        }

        /// <summary>
        /// Deletes the bulkInsertEntity instance and persists the delete to the database.
        /// </summary>
        /// <param name="entity">Entity to delete</param>
        public virtual void DeleteAndSave(TEntity entity)
        {
            CommitEntityChangesInDataContext(entity, ObjectState.Deleted);
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Disposes the repository.  Called by client code after all operations using the repository instance are completed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected virtual method enabling derived classes to override base class cleanup.  If the disposing flag is set to true,
        /// this method should free all managed resources by setting aside bulkInsertEntity references.  The derived class should also
        /// override the repository implementation to release any unmanaged resources and purge all strong-typed object references.
        /// </summary>
        /// <param name="disposing">Boolean flag indicating disposition mode.  If true, method should free all managed resources by setting aside bulkInsertEntity references.
        /// Otherwise, only free unmanaged resources.  In derived classes, always override this method and dispose of type-safe data context references
        /// but also call the base class method, passing the disposing flag through, and releasing all generic references.  The dispose pattern should not
        /// attempt to release unmanaged resources if it was not called by some facet/mechanism of managed code.  If it was invoked implicitly, any unmanaged
        /// resource not released explicitly by managed code will be reclaimed by the C# destructor during finalization of the target bulkInsertEntity instance.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the unit of work and context are disposed
            // only once by this repository.
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Dispose unit of work
                if (_unitOfWork != null)
                {
                    // The repository disposes the unit of work and data context it was given. Any
                    // other repository or caller sharing them cannot use them afterwards.
                    _unitOfWork.Dispose();
                }

                // Dispose data context
                if (_dataContext != null)
                {
                    _dataContext.Dispose();
                }

                // Remove interceptor if previously set
                if (_commandInterceptor != null)
                {
                    // The interceptor is removed whenever one was supplied, even if the setting
                    // kept it from being added.
                    DbInterception.Remove(_commandInterceptor);
                }                
            }

            _isDisposed = true;
        }
        #endregion

        #region Stored Procedure Helper Methods

        /// <summary>
        /// Generates the SQL parameters for the parameters of the given stored procedure definition.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <returns>The SQL parameters, or null if the stored procedure has no parameter collection.</returns>
        private static IEnumerable<SqlParameter> GenerateSqlParameterArray(StoredProcedure storedProcedure)
        {
            // The result stays null when the definition has no parameter collection. Definitions
            // built from a stored procedure name always carry a list, possibly empty, because the
            // parameter models are passed through EmptyEnumerableIfNull and ToList.
            SqlParameter[] sqlParameterArray = null;

            if (storedProcedure.Parameters != null)
            {
                sqlParameterArray = new SqlParameter[storedProcedure.Parameters.Count()];
                storedProcedure.Parameters.ForEachWithIndex((parameter, index) =>
                {
                    // A null value is replaced with DBNull.Value because ADO.NET treats a
                    // parameter whose Value is null as not supplied at all, rather than as SQL
                    // NULL.
                    SqlParameter sqlParameter = new SqlParameter()
                    {
                        ParameterName = parameter.Name,
                        DbType = parameter.Type,
                        Value = parameter.Value ?? DBNull.Value,
                        Direction = parameter.IsOutputParameter ? ParameterDirection.Output : ParameterDirection.Input
                    };

                    // int.MinValue acts as the "no size given" marker, so the provider's default
                    // size is kept. Any other value, including int.MaxValue, is applied as is.
                    if (parameter.Size != int.MinValue)
                    {
                        sqlParameter.Size = parameter.Size;
                    }

                    if (parameter.IsTableType && !string.IsNullOrWhiteSpace(parameter.DatabaseTypeName))
                    {
                        // Table-valued parameter
                        sqlParameter.TypeName = parameter.DatabaseTypeName;
                        // This line must come after the initializer that sets DbType, because
                        // DbType and SqlDbType are coupled on SqlParameter and setting either one
                        // resets the other. Setting Structured last is what makes the parameter
                        // table-valued. Without a database type name it stays an ordinary
                        // parameter.
                        sqlParameter.SqlDbType = SqlDbType.Structured;
                    }

                    sqlParameterArray[index] = sqlParameter;
                });
            }

            return sqlParameterArray;
        }

        /// <summary>
        /// Copies the values of output SQL parameters back to the matching stored procedure parameters.
        /// </summary>
        /// <param name="parameters">The SQL parameters used for execution.</param>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        private static void SynchronizeStoredProcedureOutputParameters(IEnumerable<SqlParameter> parameters, StoredProcedure storedProcedure)
        {
            if (parameters != null)
            {
                // Parameters built by GenerateSqlParameterArray are only Input or Output.
                // InputOutput is still accepted, so directions changed elsewhere are also
                // synchronized.
                parameters.Where(x => x.Direction == ParameterDirection.InputOutput || x.Direction == ParameterDirection.Output)
                    .ToList()
                    .ForEach(x =>
                    {
                        // The match is made on the exact parameter name, case included. Two
                        // definition parameters with the same name make SingleOrDefault throw, and
                        // an unmatched SQL parameter is skipped.
                        StoredProcedureParameter storedProcedureParameter = storedProcedure.Parameters.SingleOrDefault(p => p.Name == x.ParameterName);
                        if (storedProcedureParameter != null)
                        {
                            storedProcedureParameter.Value = x.Value;
                        }
                    });
            }
        }

        /// <summary>
        /// Generates the SQL statement which executes the given stored procedure definition.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <returns>The execute statement.</returns>
        private static string GenerateStoredProcedureExecuteStatementForStoredProcedureDefinition(StoredProcedure storedProcedure)
        {
            // No EXEC keyword is emitted. SQL Server accepts a bare procedure name only as the
            // first statement of a batch, so nothing may be prepended to this text.
            return string.Concat(storedProcedure.Name, " ", storedProcedure.GetFormattedParameterNameSequence() ?? string.Empty);
        }

        /// <summary>
        /// Generates the cache key under which the parameters of the given stored procedure are cached.
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <returns>The cache key.</returns>
        private static string GenerateStoredProcedureCacheKeyForRetrieveStoredProcedureParameters(string storedProcedureName)
        {
            // The key uses the procedure name exactly as passed. Names that differ only by case or
            // by schema prefix are cached and queried separately.
            return _cacheKeyPrefixForCachedStoredProcedureParameterRetrieval + storedProcedureName;
        }

        /// <summary>
        /// Converts stored procedure parameter query results into parameter models.
        /// </summary>
        /// <param name="storedProcedureParameterQueryResultSet">The parameter query results.</param>
        /// <returns>The parameter models.</returns>
        private static IEnumerable<StoredProcedureParameterModel> GenerateStoredProcedureParameterModelSetFromStoredProcedureParameterQueryResultSet(IEnumerable<StoredProcedureParameterQueryResult> storedProcedureParameterQueryResultSet)
        {
            // A null query result is treated as an empty set. ToList materializes it so the cached
            // value never re-runs the query when enumerated.
            return storedProcedureParameterQueryResultSet.EmptyEnumerableIfNull()
                .Select(StoredProcedureParameterModel.FromStoredProcedureParameterQueryResult)
                .ToList();
        }

        /// <summary>
        /// Creates the raw SQL query which retrieves the parameters of the given stored procedure.
        /// </summary>
        /// <param name="dataContext">The data context to query.</param>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <returns>The raw SQL query.</returns>
        private static DbRawSqlQuery<StoredProcedureParameterQueryResult> GenerateRawSqlQueryInstanceForStoredProcedureParameterQuery(IDataContext dataContext, string storedProcedureName)
        {
            // The procedure name is passed as a parameter, not spliced into the command text.
            return dataContext.Database.SqlQuery<StoredProcedureParameterQueryResult>(_sqlCommandTextForQueryToRetrieveStoredProcedureParameters, new SqlParameter("StoredProcedureName", storedProcedureName));
        }

        /// <summary>
        /// Queries the parameter models of the given stored procedure from the database.
        /// </summary>
        /// <param name="dataContext">The data context to query.</param>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <returns>The parameter models.</returns>
        private static IEnumerable<StoredProcedureParameterModel> GenerateStoredProcedureParameterQueryResultSetGenerator(IDataContext dataContext, string storedProcedureName)
        {
            return GenerateStoredProcedureParameterModelSetFromStoredProcedureParameterQueryResultSet(
                GenerateRawSqlQueryInstanceForStoredProcedureParameterQuery(dataContext, storedProcedureName).ToList());
        }

        /// <summary>
        /// Queries the parameter models of the given stored procedure from the database (asynchronously).
        /// </summary>
        /// <param name="dataContext">The data context to query.</param>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <returns>The parameter models.</returns>
        private static async Task<IEnumerable<StoredProcedureParameterModel>> GenerateStoredProcedureParameterQueryResultSetGeneratorAsync(IDataContext dataContext, string storedProcedureName)
        {
            return GenerateStoredProcedureParameterModelSetFromStoredProcedureParameterQueryResultSet(
                await GenerateRawSqlQueryInstanceForStoredProcedureParameterQuery(dataContext, storedProcedureName).ToListAsync());
        }

        /// <summary>
        /// Retrieves the parameter models of the given stored procedure, using the cache where possible.
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <returns>The parameter models.</returns>
        private IEnumerable<StoredProcedureParameterModel> RetrieveStoredProcedureParameters(string storedProcedureName)
        {
            Throw.IfIsNullEmptyOrWhiteSpace(storedProcedureName, _exceptionMessageWhenStoredProcedureNameIsNullEmptyOrWhitespace);

            // The expiry time is computed on every call, but it only matters when the lazy
            // initializer actually populates the cache. Parameter metadata retrieved once is
            // reused for every repository type until the entry expires.
            return CacheManagement.CacheManagement.RetrieveFromCacheUsingLazyInitializer<IEnumerable<StoredProcedureParameterModel>>(
                GenerateStoredProcedureCacheKeyForRetrieveStoredProcedureParameters(storedProcedureName),
                () => GenerateStoredProcedureParameterQueryResultSetGenerator(DataContext, storedProcedureName),
                CacheManagement.CacheManagement.GenerateCacheItemPolicyForAbsoluteExpiration(DateTime.Now.AddSeconds(CommonSettings.Default.StoredProcedureDefinitionCacheTimeInSeconds), CacheItemPriority.Default));
        }

        /// <summary>
        /// Retrieves the parameter models of the given stored procedure, using the cache where possible (asynchronously).
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <returns>The parameter models.</returns>
        private async Task<IEnumerable<StoredProcedureParameterModel>> RetrieveStoredProcedureParametersAsync(string storedProcedureName)
        {
            Throw.IfIsNullEmptyOrWhiteSpace(storedProcedureName, _exceptionMessageWhenStoredProcedureNameIsNullEmptyOrWhitespace);

            // This is the same cache key as the synchronous path, so metadata loaded by either
            // path serves both.
            return await CacheManagement.CacheManagement.RetrieveFromCacheUsingLazyInitializerAsync<IEnumerable<StoredProcedureParameterModel>>(
                GenerateStoredProcedureCacheKeyForRetrieveStoredProcedureParameters(storedProcedureName),
                () => GenerateStoredProcedureParameterQueryResultSetGeneratorAsync(DataContext, storedProcedureName),
                CacheManagement.CacheManagement.GenerateCacheItemPolicyForAbsoluteExpiration(DateTime.Now.AddSeconds(CommonSettings.Default.StoredProcedureDefinitionCacheTimeInSeconds), CacheItemPriority.Default));
        }

        /// <summary>
        /// Creates a stored procedure parameter from a parameter model and a value.
        /// </summary>
        /// <param name="storedProcedureParameterModel">The parameter model.</param>
        /// <param name="storedProcedureParameterValue">[Optional]  The parameter value.</param>
        /// <returns>The stored procedure parameter.</returns>
        private static StoredProcedureParameter GenerateStoredProcedureParameterFromStoredProcedureParameterModel(StoredProcedureParameterModel storedProcedureParameterModel, object storedProcedureParameterValue = null)
        {
            // A model size of -1 becomes int.MaxValue, and other sizes pass through unchanged. The
            // direction strings are compared exactly, case included. Both the Output and
            // InputOutput forms map to InputOutput, and any other text, including null, maps to
            // Input.
            return new StoredProcedureParameter()
            {
                Name = storedProcedureParameterModel.Name,
                Type = storedProcedureParameterModel.DbType,
                IsReadOnly = storedProcedureParameterModel.IsReadOnly,
                IsTableType = storedProcedureParameterModel.IsTableType,
                DatabaseTypeName = storedProcedureParameterModel.DatabaseTypeName,
                Size = storedProcedureParameterModel.Size != -1 ? storedProcedureParameterModel.Size : int.MaxValue,
                Value = storedProcedureParameterValue ?? DBNull.Value,
                Direction = (storedProcedureParameterModel.Direction == "StoredProcedureParameter.ParameterDirection.InputOutput" || storedProcedureParameterModel.Direction == "StoredProcedureParameter.ParameterDirection.Output")
                    ? StoredProcedureParameter.ParameterDirection.InputOutput
                    : StoredProcedureParameter.ParameterDirection.Input
            };
        }

        /// <summary>
        /// Creates a stored procedure definition from its parameter models and the supplied parameter values.
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterModelList">The parameter models.</param>
        /// <param name="storedProcedureParameterValues">[Optional]  Parameter values keyed by parameter name (case-insensitive).</param>
        /// <param name="isXMLResultSet">[Optional]  Whether the stored procedure returns an XML result set.</param>
        /// <returns>The stored procedure definition.</returns>
        private static StoredProcedure GenerateStoredProcedureDefinitionForStoredProceduredParameterModelList(string storedProcedureName, IEnumerable<StoredProcedureParameterModel> storedProcedureParameterModelList, IDictionary<string, object> storedProcedureParameterValues = null, bool isXMLResultSet = false)
        {
            // Copying into an OrdinalIgnoreCase dictionary lets callers key values as "RowKey" or
            // "rowkey" alike. Two caller keys that differ only by case make this constructor throw
            // ArgumentException.
            IDictionary<string, object> caseInsensitiveStoredProcedureParameterValuesDictionary = storedProcedureParameterValues != null
                ? new Dictionary<string, object>(storedProcedureParameterValues, StringComparer.OrdinalIgnoreCase)
                : null;

            // The parameter list follows the retrieved metadata, not the caller's dictionary. Keys
            // with no matching parameter are dropped silently, and parameters with no supplied
            // value are sent as DBNull.
            return new StoredProcedure()
            {
                Name = storedProcedureName,
                IsXMLResultSet = isXMLResultSet,
                Parameters = storedProcedureParameterModelList.EmptyEnumerableIfNull()
                    .Select(storedProcedureParameterModel => GenerateStoredProcedureParameterFromStoredProcedureParameterModel(
                        storedProcedureParameterModel,
                        caseInsensitiveStoredProcedureParameterValuesDictionary.ValueForKeyOrDefault(storedProcedureParameterModel.Name, (object)DBNull.Value)))
                    .ToList()
            };
        }

        /// <summary>
        /// Retrieves the definition of the given stored procedure, populated with the supplied parameter values.
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">[Optional]  Parameter values keyed by parameter name.</param>
        /// <param name="isXMLResultSet">[Optional]  Whether the stored procedure returns an XML result set.</param>
        /// <returns>The stored procedure definition.</returns>
        private StoredProcedure RetrieveStoredProcedureDefinition(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues = null, bool isXMLResultSet = false)
        {
            Throw.IfIsNullEmptyOrWhiteSpace(storedProcedureName, _exceptionMessageWhenStoredProcedureNameIsNullEmptyOrWhitespace);

            return GenerateStoredProcedureDefinitionForStoredProceduredParameterModelList(storedProcedureName, RetrieveStoredProcedureParameters(storedProcedureName), storedProcedureParameterValues, isXMLResultSet);
        }

        /// <summary>
        /// Retrieves the definition of the given stored procedure, populated with the supplied parameter values (asynchronously).
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">[Optional]  Parameter values keyed by parameter name.</param>
        /// <param name="isXMLResultSet">[Optional]  Whether the stored procedure returns an XML result set.</param>
        /// <returns>The stored procedure definition.</returns>
        private async Task<StoredProcedure> RetrieveStoredProcedureDefinitionAsync(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues = null, bool isXMLResultSet = false)
        {
            Throw.IfIsNullEmptyOrWhiteSpace(storedProcedureName, _exceptionMessageWhenStoredProcedureNameIsNullEmptyOrWhitespace);

            // The metadata lookup is awaited before the definition is built, so an unknown name
            // fails here, before any transaction is started.
            IEnumerable<StoredProcedureParameterModel> storedProcedureParameterModelList = await RetrieveStoredProcedureParametersAsync(storedProcedureName);
            return GenerateStoredProcedureDefinitionForStoredProceduredParameterModelList(storedProcedureName, storedProcedureParameterModelList, storedProcedureParameterValues, isXMLResultSet);
        }

        /// <summary>
        /// Begins a transaction on the unit of work when the options call for one and none is active yet.
        /// </summary>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>True if a transaction was started by this call.</returns>
        private bool WasTransactionStartedForCurrentUnitOfWork(UnitOfWorkOptions unitOfWorkOptions)
        {
            bool wasTransactionStarted = false;

            if (unitOfWorkOptions != null)
            {
                // Both enlistment options start a transaction when none is active.
                // ShouldEnlistInExistingUnitOfWork therefore behaves like ShouldBeginNewUnitOfWork
                // whenever the unit of work has no open transaction, and any other option never
                // starts one.
                if (unitOfWorkOptions.UnitOfWorkEnlistmentOption == UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.ShouldBeginNewUnitOfWork ||
                    unitOfWorkOptions.UnitOfWorkEnlistmentOption == UnitOfWorkOptions.UnitOfWorkEnlistmentOptions.ShouldEnlistInExistingUnitOfWork)
                {
                    // An already open transaction is left alone. The method reports false, so only
                    // the caller that actually began the transaction commits or rolls it back, and
                    // an enclosing operation keeps control of its own transaction.
                    if (_unitOfWork != null && _unitOfWork.Transaction == null)
                    {
                        ((IUnitOfWork)_unitOfWork).BeginTransaction(unitOfWorkOptions.TransactionIsolationLevel);
                        wasTransactionStarted = true;
                    }
                }
            }

            return wasTransactionStarted;
        }

        /// <summary>
        /// Creates the raw SQL query which executes the given stored procedure definition.
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="commandParametersSet">The SQL parameters.</param>
        /// <returns>The raw SQL query.</returns>
        private DbRawSqlQuery<TResult> GenerateDbRawSqlQueryForStoredProcedureDefinition<TResult>(StoredProcedure storedProcedure, IEnumerable<SqlParameter> commandParametersSet)
        {
            // Cast to object is needed because Database.SqlQuery takes params object[]. Passing
            // the SqlParameter[] directly would bind it as the params array only by array
            // covariance, and keeping the cast makes the intent explicit.
            object[] commandParameters = commandParametersSet.Cast<object>().ToArray();
            string commandText = GenerateStoredProcedureExecuteStatementForStoredProcedureDefinition(storedProcedure);
            return DataContext.Database.SqlQuery<TResult>(commandText, commandParameters);
        }

        /// <summary>
        /// Executes the given stored procedure definition without reading a result set.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="commandParametersSet">The SQL parameters.</param>
        /// <returns>The result of the SQL command.</returns>
        private int ExecuteSqlCommandForStoredProcedureDefinitionWithoutResultset(StoredProcedure storedProcedure, IEnumerable<SqlParameter> commandParametersSet)
        {
            object[] commandParameters = commandParametersSet.Cast<object>().ToArray();
            string commandText = GenerateStoredProcedureExecuteStatementForStoredProcedureDefinition(storedProcedure);
            return DataContext.Database.ExecuteSqlCommand(commandText, commandParameters);
        }

        /// <summary>
        /// Executes the given stored procedure definition without reading a result set (asynchronously).
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="commandParametersSet">The SQL parameters.</param>
        /// <returns>The result of the SQL command.</returns>
        private async Task<int> ExecuteSqlCommandForStoredProcedureDefinitionWithoutResultsetAsync(StoredProcedure storedProcedure, IEnumerable<SqlParameter> commandParametersSet)
        {
            object[] commandParameters = commandParametersSet.Cast<object>().ToArray();
            string commandText = GenerateStoredProcedureExecuteStatementForStoredProcedureDefinition(storedProcedure);
            return await DataContext.Database.ExecuteSqlCommandAsync(commandText, commandParameters);
        }

        /// <summary>
        /// Executes the given stored procedure definition and reads its result set (asynchronously), committing or rolling back
        /// a transaction started for the unit of work.
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <param name="storedProcedureExecutionResultsetGeneratorFuncAsync">Delegate which reads the result set from the raw SQL query.</param>
        /// <returns>The execution results.</returns>
        private async Task<StoredProcedureExecutionResults<TResult>> ExecuteStoredProcedureHelperAsync<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions, Func<DbRawSqlQuery<TResult>, Task<List<TResult>>> storedProcedureExecutionResultsetGeneratorFuncAsync)
        {
            bool wasTransactionStartedInMethod = false;

            try
            {
                // This is called inside the try, so if BeginTransaction throws, the flag is still
                // false and the catch block does not roll back a transaction this method never
                // started.
                wasTransactionStartedInMethod = WasTransactionStartedForCurrentUnitOfWork(unitOfWorkOptions);
                SqlParameter[] commandParameters = GenerateSqlParameterArray(storedProcedure).ToArray();
                List<TResult> results = await storedProcedureExecutionResultsetGeneratorFuncAsync(GenerateDbRawSqlQueryForStoredProcedureDefinition<TResult>(storedProcedure, commandParameters));
                // Output values are copied back only after the result set is fully read, because
                // SqlClient fills output parameters only once the reader has been consumed. The
                // ToList or ToListAsync passed in as the delegate does that reading.
                SynchronizeStoredProcedureOutputParameters(commandParameters, storedProcedure);

                if (wasTransactionStartedInMethod)
                {
                    // The commit happens after the output parameters are synchronized. A failure
                    // in either step is handled by the catch below, not committed.
                    _unitOfWork.Commit();
                }

                return new StoredProcedureExecutionResults<TResult>()
                {
                    StoredProcedure = storedProcedure,
                    Results = results
                };
            }
            catch
            {
                // Rollback happens only for a transaction begun in this call. The bare throw
                // rethrows the original exception with its stack trace intact.
                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Rollback();
                }

                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition without reading a result set, committing or rolling back
        /// a transaction started for the unit of work.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results.</returns>
        private StoredProcedureExecutionResultsBase ExecuteStoredProcedureHelper(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions)
        {
            bool wasTransactionStartedInMethod = false;

            try
            {
                wasTransactionStartedInMethod = WasTransactionStartedForCurrentUnitOfWork(unitOfWorkOptions);
                // ToArray gives a fixed array. The same instances go to the command and are later
                // read back for output values.
                SqlParameter[] commandParameters = GenerateSqlParameterArray(storedProcedure).ToArray();
                int sqlCommandResult = ExecuteSqlCommandForStoredProcedureDefinitionWithoutResultset(storedProcedure, commandParameters);
                SynchronizeStoredProcedureOutputParameters(commandParameters, storedProcedure);

                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Commit();
                }

                return new StoredProcedureExecutionResultsBase()
                {
                    StoredProcedure = storedProcedure,
                    StoredProcedureSqlCommandResult = sqlCommandResult
                };
            }
            catch
            {
                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Rollback();
                }

                // The synchronous helper follows the same rule: only a transaction started in this
                // call is rolled back.
                throw;
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition without reading a result set (asynchronously), committing or rolling back
        /// a transaction started for the unit of work.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results.</returns>
        private async Task<StoredProcedureExecutionResultsBase> ExecuteStoredProcedureHelperAsync(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions)
        {
            bool wasTransactionStartedInMethod = false;

            try
            {
                wasTransactionStartedInMethod = WasTransactionStartedForCurrentUnitOfWork(unitOfWorkOptions);
                SqlParameter[] commandParameters = GenerateSqlParameterArray(storedProcedure).ToArray();
                int sqlCommandResult = await ExecuteSqlCommandForStoredProcedureDefinitionWithoutResultsetAsync(storedProcedure, commandParameters);
                SynchronizeStoredProcedureOutputParameters(commandParameters, storedProcedure);

                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Commit();
                }

                return new StoredProcedureExecutionResultsBase()
                {
                    StoredProcedure = storedProcedure,
                    StoredProcedureSqlCommandResult = sqlCommandResult
                };
            }
            catch
            {
                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Rollback();
                }

                throw;
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition and reads its result set, committing or rolling back
        /// a transaction started for the unit of work.
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <param name="storedProcedureExecutionResultsetGeneratorFunc">Delegate which reads the result set from the raw SQL query.</param>
        /// <returns>The execution results.</returns>
        private StoredProcedureExecutionResults<TResult> ExecuteStoredProcedureHelper<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions, Func<DbRawSqlQuery<TResult>, List<TResult>> storedProcedureExecutionResultsetGeneratorFunc)
        {
            bool wasTransactionStartedInMethod = false;

            try
            {
                wasTransactionStartedInMethod = WasTransactionStartedForCurrentUnitOfWork(unitOfWorkOptions);
                SqlParameter[] commandParameters = GenerateSqlParameterArray(storedProcedure).ToArray();
                List<TResult> results = storedProcedureExecutionResultsetGeneratorFunc(GenerateDbRawSqlQueryForStoredProcedureDefinition<TResult>(storedProcedure, commandParameters));
                SynchronizeStoredProcedureOutputParameters(commandParameters, storedProcedure);

                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Commit();
                }

                return new StoredProcedureExecutionResults<TResult>()
                {
                    StoredProcedure = storedProcedure,
                    Results = results
                };
            }
            catch
            {
                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Rollback();
                }

                throw;
            }
        }
        #endregion

        #region Stored Procedure Execution Methods

        /// <summary>
        /// Executes the named stored procedure which returns an XML result set (asynchronously).
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">Parameter values keyed by parameter name.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results holding the XML result.</returns>
        public virtual async Task<StoredProcedureExecutionResults<string>> ExecuteXMLResultSetStoredProcedureAsync(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions)
        {
            // IsXMLResultSet is set to true here whatever the definition held. The using block
            // disposes the definition once the result is returned.
            using (StoredProcedure storedProcedure = await RetrieveStoredProcedureDefinitionAsync(storedProcedureName, storedProcedureParameterValues, false))
            {
                storedProcedure.IsXMLResultSet = true;
                return await ExecuteXMLResultSetStoredProcedureAsync(storedProcedure, unitOfWorkOptions);
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition which returns an XML result set (asynchronously).
        /// </summary>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results holding the XML result.</returns>
        public virtual async Task<StoredProcedureExecutionResults<string>> ExecuteXMLResultSetStoredProcedureAsync(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions)
        {
            bool wasTransactionStartedInMethod = false;
            string xmlResult = null;

            try
            {
                wasTransactionStartedInMethod = WasTransactionStartedForCurrentUnitOfWork(unitOfWorkOptions);
                // The parameters are built before the command text. Both come from the same
                // definition, so the names in the text line up with the parameter names.
                SqlParameter[] commandParameters = GenerateSqlParameterArray(storedProcedure).ToArray();
                string commandText = GenerateStoredProcedureExecuteStatementForStoredProcedureDefinition(storedProcedure);

                // This is a separate SqlConnection built from the context's connection string, so
                // it does not share a transaction begun on the context's own connection. By
                // default it still joins an ambient TransactionScope, such as the one opened by
                // ExecuteTransactionWithRetryLoopAsync.
                using (SqlConnection connection = new SqlConnection(DataContext.Database.Connection.ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(commandText, connection))
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        foreach (SqlParameter commandParameter in commandParameters)
                        {
                            // The SqlParameter instances added here are the same ones later passed
                            // to SynchronizeStoredProcedureOutputParameters, which is how output
                            // values reach the definition. Each call builds a fresh array, so no
                            // parameter is added to two commands.
                            command.Parameters.Add(commandParameter);
                        }

                        await connection.OpenAsync();
                        using (XmlReader xmlReader = await command.ExecuteXmlReaderAsync())
                        {
                            // This positions the reader on the first node. If the procedure
                            // returns no XML, the reader is already at EndOfFile and xmlResult
                            // stays null.
                            xmlReader.Read();
                            // ReadOuterXmlAsync moves past each top-level node it returns, and
                            // each pass overwrites xmlResult. When the procedure yields several
                            // top-level fragments, only the last one read is kept.
                            while (xmlReader.ReadState != ReadState.EndOfFile)
                            {
                                xmlResult = await xmlReader.ReadOuterXmlAsync();
                            }
                        }
                    }
                }

                SynchronizeStoredProcedureOutputParameters(commandParameters, storedProcedure);

                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Commit();
                }

                return new StoredProcedureExecutionResults<string>()
                {
                    Results = null,
                    XMLResult = xmlResult,
                    StoredProcedure = storedProcedure
                };
            }
            catch
            {
                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Rollback();
                }

                throw;
            }
        }

        /// <summary>
        /// Executes the named stored procedure which returns an XML result set, deserializing each matching element (asynchronously).
        /// </summary>
        /// <typeparam name="TResult">The type of the deserialized elements.</typeparam>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">Parameter values keyed by parameter name.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <param name="xmlSerializer">The serializer used to deserialize each element.</param>
        /// <param name="elementName">The name of the elements to deserialize.</param>
        /// <returns>The execution results holding the deserialized elements.</returns>
        public virtual async Task<StoredProcedureExecutionResults<TResult>> ExecuteXMLResultSetStoredProcedureAsync<TResult>(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions, XmlSerializer xmlSerializer, string elementName)
        {
            using (StoredProcedure storedProcedure = await RetrieveStoredProcedureDefinitionAsync(storedProcedureName, storedProcedureParameterValues, false))
            {
                // IsXMLResultSet is forced to true after retrieval, as in the untyped overload.
                storedProcedure.IsXMLResultSet = true;
                return await ExecuteXMLResultSetStoredProcedureAsync<TResult>(storedProcedure, unitOfWorkOptions, xmlSerializer, elementName);
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition which returns an XML result set, deserializing each matching element (asynchronously).
        /// </summary>
        /// <typeparam name="TResult">The type of the deserialized elements.</typeparam>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <param name="xmlSerializer">The serializer used to deserialize each element.</param>
        /// <param name="elementName">The name of the elements to deserialize.</param>
        /// <returns>The execution results holding the deserialized elements.</returns>
        public virtual async Task<StoredProcedureExecutionResults<TResult>> ExecuteXMLResultSetStoredProcedureAsync<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions, XmlSerializer xmlSerializer, string elementName)
        {
            bool wasTransactionStartedInMethod = false;

            try
            {
                wasTransactionStartedInMethod = WasTransactionStartedForCurrentUnitOfWork(unitOfWorkOptions);
                SqlParameter[] commandParameters = GenerateSqlParameterArray(storedProcedure).ToArray();
                string commandText = GenerateStoredProcedureExecuteStatementForStoredProcedureDefinition(storedProcedure);
                List<TResult> results;

                using (SqlConnection connection = new SqlConnection(DataContext.Database.Connection.ConnectionString))
                {
                    using (SqlCommand command = new SqlCommand(commandText, connection))
                    {
                        command.CommandType = System.Data.CommandType.Text;
                        foreach (SqlParameter commandParameter in commandParameters)
                        {
                            command.Parameters.Add(commandParameter);
                        }

                        await connection.OpenAsync();
                        using (XmlReader xmlReader = await command.ExecuteXmlReaderAsync())
                        {
                            results = new List<TResult>();
                            xmlReader.Read();
                            // ReadToFollowing searches forward in document order at any depth and
                            // matches on the element's qualified name, prefix included. If nothing
                            // matches, the result list is empty, not null.
                            while (xmlReader.ReadToFollowing(elementName))
                            {
                                // ReadSubtree limits the serializer to the current element.
                                // Elements with the same name nested inside a matched element are
                                // therefore consumed as part of it and are not matched again by
                                // the next ReadToFollowing.
                                TResult result = (TResult)xmlSerializer.Deserialize(xmlReader.ReadSubtree());
                                results.Add(result);
                            }
                        }
                    }
                }

                SynchronizeStoredProcedureOutputParameters(commandParameters, storedProcedure);

                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Commit();
                }

                return new StoredProcedureExecutionResults<TResult>()
                {
                    Results = results,
                    XMLResult = null,
                    StoredProcedure = storedProcedure
                };
            }
            catch
            {
                if (wasTransactionStartedInMethod)
                {
                    _unitOfWork.Rollback();
                }

                throw;
            }
        }

        /// <summary>
        /// Runs the given operation inside a transaction scope, retrying it with a randomized exponential backoff
        /// whenever the database reports a deadlock.
        /// </summary>
        /// <typeparam name="TResult">The operation result type.</typeparam>
        /// <param name="transactionOperationDelegateAsync">The operation to run.</param>
        /// <param name="transactionOperationRetryLimit">[Optional]  The maximum number of retries.</param>
        /// <param name="transactionOperationRetryDelayInMilliseconds">[Optional]  The base retry delay in milliseconds.</param>
        /// <returns>The result of the operation.</returns>
        public virtual async Task<TResult> ExecuteTransactionWithRetryLoopAsync<TResult>(Func<Task<TResult>> transactionOperationDelegateAsync, int transactionOperationRetryLimit = 1, int transactionOperationRetryDelayInMilliseconds = 100)
        {
            TResult result = default(TResult);
            int retryCount = 0;

            // Runs at most transactionOperationRetryLimit + 1 attempts: with the default limit of
            // 1 that is one first try and one retry. A negative limit skips the body entirely, so
            // the delegate is never invoked and default(TResult) is returned.
            while (retryCount <= transactionOperationRetryLimit)
            {
                try
                {
                    // Each attempt gets its own scope, so a deadlocked attempt is rolled back
                    // before the next one starts. TransactionScopeAsyncFlowOption.Enabled is
                    // needed because the scope spans an await; without it the ambient transaction
                    // does not follow the continuation, and disposing the scope on another thread
                    // throws.
                    using (TransactionScope transactionScope = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
                    {
                        result = await transactionOperationDelegateAsync();
                        // Complete is reached only when the delegate returns normally. Disposing a
                        // scope that was never completed rolls back everything the delegate did
                        // inside it.
                        transactionScope.Complete();
                    }

                    break;
                }
                catch (SqlException exception)
                {
                    // 1205 is the SQL Server error number for the session chosen as the deadlock
                    // victim. Any other SqlException, and any exception that is not a
                    // SqlException, propagates at once without a retry.
                    if (exception.Number != _sqlExecutionErrorCodeForDeadlock)
                    {
                        throw;
                    }

                    Logger.LogError("A SQL deadlock was encountered:  {exception}", exception);
                    retryCount++;
                    // The sleep follows every deadlock, including the one on the final attempt.
                    // The attempt number and the base delay both go to the backoff helper, so
                    // later attempts can wait longer.
                    Thread.Sleep(ThreadingUtilities.CalculateRandomExponentialBackoffDelayInMilliseconds(retryCount, transactionOperationRetryDelayInMilliseconds));
                }
            }

            // If every attempt deadlocks, the loop ends without throwing and this returns
            // default(TResult). Callers cannot tell that case apart from a delegate that really
            // returned the default value.
            return result;
        }

        /// <summary>
        /// Executes the named stored procedure and reads its result set (asynchronously).
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">Parameter values keyed by parameter name.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <param name="isXMLResultSet">[Optional]  Whether the stored procedure returns an XML result set.</param>
        /// <returns>The execution results.</returns>
        public virtual async Task<StoredProcedureExecutionResults<TResult>> ExecuteStoredProcedureAsync<TResult>(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions, bool isXMLResultSet = false)
        {
            using (StoredProcedure storedProcedure = await RetrieveStoredProcedureDefinitionAsync(storedProcedureName, storedProcedureParameterValues, false))
            {
                // The definition is retrieved with the flag off and then given the caller's value.
                // The outcome matches the synchronous overload, which passes the flag directly.
                storedProcedure.IsXMLResultSet = isXMLResultSet;
                return await ExecuteStoredProcedureAsync<TResult>(storedProcedure, unitOfWorkOptions);
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition and reads its result set (asynchronously).
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results.</returns>
        public virtual async Task<StoredProcedureExecutionResults<TResult>> ExecuteStoredProcedureAsync<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions)
        {
            return await ExecuteStoredProcedureHelperAsync<TResult>(storedProcedure, unitOfWorkOptions, sqlQuery => sqlQuery.ToListAsync());
        }

        /// <summary>
        /// Executes the named stored procedure without reading a result set (asynchronously).
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">Parameter values keyed by parameter name.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results.</returns>
        public virtual async Task<StoredProcedureExecutionResultsBase> ExecuteStoredProcedureWithoutResultsetAsync(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions)
        {
            using (StoredProcedure storedProcedure = await RetrieveStoredProcedureDefinitionAsync(storedProcedureName, storedProcedureParameterValues, false))
            {
                return await ExecuteStoredProcedureHelperAsync(storedProcedure, unitOfWorkOptions);
            }
        }

        /// <summary>
        /// Executes the named stored procedure and reads its result set.
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">Parameter values keyed by parameter name.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <param name="isXMLResultSet">[Optional]  Whether the stored procedure returns an XML result set.</param>
        /// <returns>The execution results.</returns>
        public virtual StoredProcedureExecutionResults<TResult> ExecuteStoredProcedure<TResult>(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions, bool isXMLResultSet = false)
        {
            using (StoredProcedure storedProcedure = RetrieveStoredProcedureDefinition(storedProcedureName, storedProcedureParameterValues, isXMLResultSet))
            {
                return ExecuteStoredProcedure<TResult>(storedProcedure, unitOfWorkOptions);
            }
        }

        /// <summary>
        /// Executes the named stored procedure without reading a result set.
        /// </summary>
        /// <param name="storedProcedureName">The stored procedure name.</param>
        /// <param name="storedProcedureParameterValues">Parameter values keyed by parameter name.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results.</returns>
        public virtual StoredProcedureExecutionResultsBase ExecuteStoredProcedureWithoutResultset(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions)
        {
            using (StoredProcedure storedProcedure = RetrieveStoredProcedureDefinition(storedProcedureName, storedProcedureParameterValues, false))
            {
                return ExecuteStoredProcedureHelper(storedProcedure, unitOfWorkOptions);
            }
        }

        /// <summary>
        /// Executes the given stored procedure definition and reads its result set.
        /// </summary>
        /// <typeparam name="TResult">The result row type.</typeparam>
        /// <param name="storedProcedure">The stored procedure definition.</param>
        /// <param name="unitOfWorkOptions">The unit of work options.</param>
        /// <returns>The execution results.</returns>
        public virtual StoredProcedureExecutionResults<TResult> ExecuteStoredProcedure<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions)
        {
            return ExecuteStoredProcedureHelper<TResult>(storedProcedure, unitOfWorkOptions, sqlQuery => sqlQuery.ToList());
        }
        #endregion
    }
}
