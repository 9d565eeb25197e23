/*
 * Runs a paged SqlKata query and packs the rows into a Paged result. The first overload reads the
 * total from a TotalItems property on each row and passes every row through a transformer. The
 * second uses Dapper multi-mapping to split each row at a TotalItems column. Both drop null
 * outputs of the transformer.
 */
using Dapper;
using Obverel.Domain.Models;
using SqlKata.Compilers;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public static class DapperExtensions
    {
        public static async Task<Paged<TEntity>> QueryPagedResourceAsync<TReturnedEntity, TEntity>(this IDbConnection connection,
            SqlKata.SqlResult query,
            Func<TReturnedEntity, TEntity> transformer,
            CancellationToken cancellationToken = default)
            where TReturnedEntity : IPagedSql
        {
            // Buffered, so all rows are in memory before being enumerated twice below.
            var results = await connection.QueryAsync<TReturnedEntity>(new CommandDefinition(query.Sql, query.NamedBindings,
                flags: CommandFlags.Buffered, cancellationToken: cancellationToken));

            var firstResult = results.FirstOrDefault();
            // The total comes from the first row's TotalItems, or 0 when there are no rows. It
            // counts rows before the transformer drops any.
            var totalResults = firstResult == null ? 0 : firstResult.TotalItems;
            var filteredList = results.Select(transformer).Where(x => x != null).ToList();

            return new Paged<TEntity>(totalResults, filteredList);
        }

        public static async Task<Paged<TEntity>> QueryPagedResourceAsync<TEntity>(this IDbConnection connection,
            SqlKata.SqlResult query,
            Func<TEntity, TEntity>? transformer = null)
        {
            Paged<TEntity>? pagedResults = null;
            // Columns from TotalItems onward map to the int. The callback creates the page on the
            // first row, appends each entity and returns a value that is discarded. With no rows
            // the callback never runs and pagedResults stays null.
            await connection.QueryAsync<TEntity, int, Paged<TEntity>?>(query.Sql, (data, itemCount) =>
            {
                if (pagedResults == null)
                {
                    pagedResults = new Paged<TEntity>(itemCount);
                }
                pagedResults!.Items.Add(data);
                return null;
            }, query.NamedBindings, splitOn: "TotalItems");

            if (transformer != null && pagedResults != null)
            {
                // Runs only when a transformer is given and rows exist; RemoveNull strips null
                // outputs.
                pagedResults = new Paged<TEntity>(pagedResults.TotalItems, pagedResults.Items.Select(transformer).Where(RemoveNull).ToList());
            }

            return pagedResults!;
        }

        private static bool RemoveNull<T>(T entity)
        {
            return entity != null;
        }
    }
}
