using System;
using System.Linq.Expressions;

namespace Obverel.API.Data.Models.Infrastructure.Interfaces {
    /// <summary>
    /// A reusable query: the filter expression it stands for.
    /// </summary>
    public interface IQueryObject<TEntity> {
        Expression<Func<TEntity, bool>> Query();
    }
}
