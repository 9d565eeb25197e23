using System;
using System.Linq;
using System.Linq.Expressions;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// A query over a repository that is built step by step and then selected.
    /// </summary>
    public interface IQueryFluent<TEntity> where TEntity : Entity {
        IQueryFluent<TEntity> OrderBy(Func<IQueryable<TEntity>, IOrderedQueryable<TEntity>> orderBy);

        IQueryFluent<TEntity> Include(Expression<Func<TEntity, object>> expression);

        IQueryable<TEntity> Select();
    }
}
