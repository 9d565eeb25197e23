using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Extensions.Logging;

using SqlKata;
using SqlKata.Compilers;

namespace Obverel.Services.Email.Incoming.Common
{
    /// <summary>
    /// Repositories share one IDbConnection. It is opened only for the length of an action, and
    /// only when it is not already open.
    /// </summary>
    public class DapperBase
    {
        

        public DapperBase(IDbConnection connection, ILogger<DapperBase> logger)
        {
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        protected ILogger<DapperBase> Logger { get; }

        protected readonly IDbConnection _connection;

        protected async Task<T> PerformActionOnOpenConnection<T>(Func<IDbConnection, Task<T>> action)
        {
            // A connection that is already open is left open; whoever opened it closes it.
            if (_connection.State == ConnectionState.Open)
            {
                return await action(_connection);
            }

            try
            {
                _connection.Open();

                return await action(_connection);
            }
            finally
            {
                // A failure to close is logged and swallowed so it does not replace the action's
                // result or exception.
                try
                {
                    _connection.Close();
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "An Error occurred while trying to query the database");
                }
            }
        }

        /// <summary>
        /// Some database methods, like the BulkCopy method, do not
        /// return a result dataset. For these, we
        /// can use the PerformActionOnOpenConnection that
        /// returns Task instead of Task&lt;T&gt;
        /// </summary>
        protected async Task PerformActionOnOpenConnection(Func<IDbConnection, Task> action)
        {
            await PerformActionOnOpenConnection<dynamic>(async connection =>
            {
                await action(connection);

                // The dynamic overload needs a value to return, so null stands in for no result.
                return null;
            });
        }
        /// <summary>
        /// Yields no FROM clause when the query has no "from" component for this engine; otherwise
        /// defers to SqlServerCompiler.
        /// </summary>
        internal class ModifiedCompiler : SqlServerCompiler
        {
            public override string CompileFrom(SqlResult ctx)
            {
                if (!ctx.Query.HasComponent("from", EngineCode)) return null;

                return base.CompileFrom(ctx);
            }
        }

        /// <summary>
        /// Virtual so a derived repository can change how queries are compiled.
        /// </summary>
        protected virtual SqlResult Compile(Query query)
        {
            //Problem is that the compiler doesn't append the FROM component
            //to the sql statement when the query doesn't come after the SELECT. 
            //So SELECT * FROM would result in SELECT * instead of 
            //SELECT * FROM[tablename] . HOWEVER, if we want to select
            //something else besides *, then it does come after it,
            //for example, `SELECT [columnName] FROM [tablename]`. We can create a
            //new compiler that overrides the CompileFrom method and ensures
            //that we properly use the FROM.

            var compiler = new ModifiedCompiler{UseLegacyPagination = false};

            // With UseLegacyPagination off, SqlServerCompiler pages with OFFSET/FETCH.
            var results = compiler.Compile(query);

            // Binding values are written with the SQL, so trace logs contain parameter contents.
            Logger.LogTrace("Query: {query}, parameters ({parameters})", results.Sql, string.Join(", ", results.NamedBindings.Select(b => $"{b.Key} = {b.Value}")));

            return results;

        }

    }

}
