/*
 * Collects a filter, an ordering and a list of includes for one repository query, then hands all
 * three to the repository's Select in a single call. OrderBy and Include return the same instance,
 * so calls can be chained. The filter is fixed when the object is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.API.Data.Models.Repository {
    /// <summary>
    /// Fluent query over a <see cref="Repository{TEntity}"/>: filter, ordering and includes, selected through the repository.
    /// </summary>
    public sealed class QueryFluent<TEntity> : IQueryFluent<TEntity> where TEntity : Entity {
        private readonly Repository<TEntity> _repository;
        private readonly Expression<Func<TEntity, bool>> _expression;
        /// <summary>
        /// Starts empty, so Select passes an empty list rather than null when Include was never
        /// called.
        /// </summary>
        private readonly List<Expression<Func<TEntity, object>>> _includes = new List<Expression<Func<TEntity, object>>>();
        private Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> _orderBy;

        public QueryFluent(Repository<TEntity> repository, Expression<Func<TEntity, bool>> expression = null) {
            _repository = repository;
            _expression = expression;
        }

        /// <summary>
        /// Calls queryObject.Query() once, at construction, and keeps the expression it returns. A
        /// null queryObject throws NullReferenceException.
        /// </summary>
        public QueryFluent(Repository<TEntity> repository, IQueryObject<TEntity> queryObject) : this(repository, queryObject.Query()) { }

        public IQueryFluent<TEntity> OrderBy(Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy) {
            // A second OrderBy replaces the first instead of adding a secondary ordering.
            _orderBy = orderBy;
            return this;
        }

        public IQueryFluent<TEntity> Include(Expression<Func<TEntity, object>> expression) {
            _includes.Add(expression);
            return this;
        }

        /// <summary>
        /// No page index or page size is passed.
        /// </summary>
        public IQueryable<TEntity> Select() => _repository.Select(_expression, _orderBy, _includes);
    }
}
