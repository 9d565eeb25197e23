/*
 * Declares what callers can do with one entity type's table: reach the shared data context and
 * unit of work, run raw SQL and stored procedures, build queries, and add, change or remove
 * entities. Query returns an IQueryFluent that collects a filter, an ordering and includes, and
 * the QueryFluent class passes those three to the repository's Select. The stored-procedure
 * members take UnitOfWorkOptions, which state whether the call begins a new unit of work, enlists
 * in an existing one or does not enlist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using Obverel.API.Data.Models.Infrastructure.Database;
using Obverel.API.Data.Models.Repository;
using Obverel.Domain.Common.Infrastructure;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// Generic repository of one entity type (synchronous members), implemented by <see cref="Repository{TEntity}"/>.
    /// </summary>
    public interface IRepository<TEntity> : IDisposable where TEntity : Entity {
        IDataContextAsync DataContext { get; }

        /// <summary>
        /// Exposes the unit of work, whose BeginTransaction, Commit and Rollback let callers group
        /// several repository calls.
        /// </summary>
        IUnitOfWorkAsync UnitOfWork { get; }

        string ConnectionString { get; }

        TResult ExecuteScalar<TResult>(string sqlQuery, params object[] parameters);

        /// <summary>
        /// A call with one argument that is not an array binds to this overload rather than the
        /// params one, because C# prefers a method that applies without expanding a params array.
        /// </summary>
        TResult ExecuteScalar<TResult>(string sqlQuery, object parameters);

        DataTable GetDataTable(string dataTableName, Func<DataTable> dataTableGenerator);

        EntityValidationResults Validate(TEntity entity);

        TEntity Find(params object[] keyValues);

        IQueryable<TEntity> SelectQuery(string query, params object[] parameters);

        void InsertGraph(TEntity entity);

        void InsertGraphRange(IEnumerable<TEntity> entities);

        IQueryFluent<TEntity> Query();

        IQueryFluent<TEntity> Query(IQueryObject<TEntity> queryObject);

        IQueryFluent<TEntity> Query(Expression<Func<TEntity, bool>> query);

        IQueryable<TEntity> Queryable();

        /// <summary>
        /// Every argument is optional, and pageIndex and pageSize are nullable. The return type is
        /// IQueryable, so callers can keep composing the query.
        /// </summary>
        IQueryable<TEntity> Select(Expression<Func<TEntity, bool>> filter = null, Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy = null, List<Expression<Func<TEntity, object>>> includes = null, int? pageIndex = null, int? pageSize = null);

        bool Exists(Expression<Func<TEntity, bool>> filter);

        TEntity SingleOrDefault(Expression<Func<TEntity, bool>> query = null);

        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> query = null);

        IEnumerable<TResult> ExecuteSQLQuery<TResult>(string sqlQuery, params object[] parameters);

        void InsertRange(IEnumerable<TEntity> entities);

        void Insert(TEntity entity);

        void InsertAndSave(TEntity entity);

        void Update(TEntity entity);

        void UpdateAndSave(TEntity entity);

        void Delete(object id);

        void DeleteAndSaveByIdWithAdminAuditing(object id, string tableName, string initiatingUserId);

        void Delete(TEntity entity);

        void DeleteAndSave(TEntity entity);

        /// <summary>
        /// isXMLResultSet defaults to false. The third overload takes a StoredProcedure object in
        /// place of a name and a parameter dictionary.
        /// </summary>
        StoredProcedureExecutionResults<TResult> ExecuteStoredProcedure<TResult>(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions, bool isXMLResultSet = false);

        StoredProcedureExecutionResultsBase ExecuteStoredProcedureWithoutResultset(string storedProcedureName, IDictionary<string, object> storedProcedureParameterValues, UnitOfWorkOptions unitOfWorkOptions);

        StoredProcedureExecutionResults<TResult> ExecuteStoredProcedure<TResult>(StoredProcedure storedProcedure, UnitOfWorkOptions unitOfWorkOptions);
    }
}
