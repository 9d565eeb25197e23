/*
 * Builds a real Repository over rows held in a list, so repository code can run its LINQ and EF6
 * async operators without a database. Repository wraps the rows in a UnitOfWork over DataContext,
 * whose Set hands out a Table. Table forwards its query and enumeration members to an AsyncQuery,
 * whose provider turns each composed expression back into an AsyncQuery and runs it through LINQ
 * to Objects, returning the results as already completed tasks. All sets from one context share
 * the one list made when Repository is called.
 */
using System.Collections;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq.Expressions;
using Microsoft.Extensions.Logging.Abstractions;
using Obverel.API.Data.Models.Infrastructure;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Repository;

namespace Obverel.API.Tests;

/// <summary>
/// The project's own <see cref="Repository{TEntity}"/> and <see cref="UnitOfWork"/> over a data context whose one table is held in
/// memory and queried as EF6 queries a database: asynchronously (<see cref="IDbAsyncEnumerable{T}"/>, <see cref="IDbAsyncQueryProvider"/>),
/// so that ToListAsync, AnyAsync and SingleOrDefaultAsync accept only what EF6 would accept.
/// </summary>
public static class InMemoryTable
{
    /// <summary>
    /// The rows are copied once by ToList, so changes to the source sequence after this call are
    /// not seen; log output goes to a logger that discards it.
    /// </summary>
    public static Repository<TEntity> Repository<TEntity>(IEnumerable<TEntity> rows) where TEntity : Entity =>
        new(new UnitOfWork(new DataContext<TEntity>(rows.ToList())), null, NullLogger<Repository<TEntity>>.Instance);

    private sealed class DataContext<TRow>(List<TRow> rows) : DbContext, IDataContextAsync where TRow : class
    {
        /// <summary>
        /// Every call wraps the same list in a new Table. The double cast through object only
        /// succeeds when TEntity is TRow; asking for any other entity type throws
        /// InvalidCastException.
        /// </summary>
        public override DbSet<TEntity> Set<TEntity>() => (DbSet<TEntity>)(object)new Table<TRow>(rows);

        System.Data.Entity.Database IDataContext.Database => null; // no database behind it

        public DbContext DbContext => this;

        public void SyncObjectState(object entity) { }

        public void SyncObjectsStatePostCommit() { }
    }

    private sealed class Table<T>(IEnumerable<T> rows) : DbSet<T>, IQueryable<T>, IDbAsyncEnumerable<T> where T : class
    {
        private readonly AsyncQuery<T> _query = new(rows);

        Expression IQueryable.Expression => ((IQueryable)_query).Expression;

        Type IQueryable.ElementType => ((IQueryable)_query).ElementType;

        IQueryProvider IQueryable.Provider => ((IQueryable)_query).Provider;

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)_query).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable<T>)_query).GetEnumerator();

        IDbAsyncEnumerator<T> IDbAsyncEnumerable<T>.GetAsyncEnumerator() => _query.GetAsyncEnumerator();

        IDbAsyncEnumerator IDbAsyncEnumerable.GetAsyncEnumerator() => _query.GetAsyncEnumerator();
    }

    private sealed class AsyncQuery<T> : EnumerableQuery<T>, IDbAsyncEnumerable<T>, IQueryable<T>
    {
        public AsyncQuery(IEnumerable<T> rows) : base(rows) { }

        public AsyncQuery(Expression expression) : base(expression) { }

        /// <summary>
        /// The provider wraps this query, which as an EnumerableQuery is itself a LINQ to Objects
        /// provider. Because CreateQuery wraps each new expression in another AsyncQuery, every
        /// Where or Select built on it stays asynchronous.
        /// </summary>
        IQueryProvider IQueryable.Provider => new AsyncQueryProvider(this);

        public IDbAsyncEnumerator<T> GetAsyncEnumerator() => new AsyncEnumerator<T>(((IEnumerable<T>)this).GetEnumerator());

        IDbAsyncEnumerator IDbAsyncEnumerable.GetAsyncEnumerator() => GetAsyncEnumerator();
    }

    private sealed class AsyncQueryProvider(IQueryProvider inner) : IDbAsyncQueryProvider
    {
        /// <summary>
        /// The element type is the last generic argument of the expression's type: an expression
        /// typed IOrderedQueryable&lt;MenuItem&gt; gives MenuItem and so an
        /// AsyncQuery&lt;MenuItem&gt;.
        /// </summary>
        public IQueryable CreateQuery(Expression expression) =>
            (IQueryable)Activator.CreateInstance(typeof(AsyncQuery<>).MakeGenericType(expression.Type.GetGenericArguments().Last()), expression);

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new AsyncQuery<TElement>(expression);

        public object Execute(Expression expression) => inner.Execute(expression);

        public TResult Execute<TResult>(Expression expression) => inner.Execute<TResult>(expression);

        /// <summary>
        /// The query runs synchronously and comes back as a completed task. The token is never
        /// consulted, and an exception from the query is thrown by the call itself rather than
        /// stored in the task.
        /// </summary>
        public Task<object> ExecuteAsync(Expression expression, CancellationToken cancellationToken) => Task.FromResult(Execute(expression));

        public Task<TResult> ExecuteAsync<TResult>(Expression expression, CancellationToken cancellationToken) => Task.FromResult(Execute<TResult>(expression));
    }

    private sealed class AsyncEnumerator<T>(IEnumerator<T> inner) : IDbAsyncEnumerator<T>
    {
        public T Current => inner.Current;

        object IDbAsyncEnumerator.Current => inner.Current;

        /// <summary>
        /// Each step completes at once, and the token is ignored.
        /// </summary>
        public Task<bool> MoveNextAsync(CancellationToken cancellationToken) => Task.FromResult(inner.MoveNext());

        public void Dispose() => inner.Dispose();
    }
}
