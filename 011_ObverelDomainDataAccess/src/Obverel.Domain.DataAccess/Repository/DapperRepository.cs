/*
 * Runs SQL through Dapper on one injected connection and compiles SqlKata queries into SQL Server
 * text with named bindings. Each public query method hands its Dapper call to
 * PerformActionOnOpenConnection, which opens the connection only when it is not already open and
 * closes only what it opened. The Compile helpers build a fresh ModifiedCompiler per call, add any
 * extra named bindings the generated SQL expects, and log the SQL with its bindings at trace
 * level. ModifiedCompiler changes how SqlKata emits FROM clauses and identifiers, and can turn a
 * delete query into a batch that records the deleted keys for admin auditing.
 */
using Dapper;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.Encoding;
using static Obverel.Domain.Encoding.LegacyEncoding;
using Obverel.Domain.Models.Filters.FieldFilters;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Compilers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    /// <summary>
    /// Base repository for the derived repositories, which either call the protected helpers or use
    /// _connection directly, so they all share this one connection and its open or closed state.
    /// </summary>
    public class DapperRepository : IGenericRepository
    {
        /// <summary>
        /// Shared by every call on this instance; its current state decides whether
        /// PerformActionOnOpenConnection opens and closes it.
        /// </summary>
        protected readonly IDbConnection _connection;
        protected readonly ILogger<DapperRepository> _logger;
        private static readonly Random _random = new();

        private const string _allowedIssueUnionCteTableName = "AllowedIssuesUnionCte";
        private static readonly string _allowedIssuesUnionAliasAndField = $"{_allowedIssueUnionCteAlias}.IssueNbr";
        private const string _allowedIssueUnionCteAlias = "aiuc";
        public DapperRepository(IDbConnection connection, ILogger<DapperRepository> logger)
        {
            _connection = connection;
            _logger = logger;
        }

        /// <summary>
        /// Rows are read through the same open, run and close path; Dapper's QueryAsync buffers
        /// rows by default, so the returned sequence stays usable after the connection is closed.
        /// </summary>
        public async Task<IEnumerable<T>> ExecuteQuery<T>(
            string query,
            object? parameters = default,
            int? commandTimeout = null,
            CommandType? commandType = CommandType.Text)
        {
            return await PerformActionOnOpenConnection(
                async connection => await connection.QueryAsync<T>(
                    query,
                    parameters,
                    commandTimeout: commandTimeout,
                    commandType: commandType));
        }

        /// <summary>
        /// The action gets the live reader and must read everything it needs before its task
        /// completes, because when this method opened the connection it closes it as soon as the
        /// action returns.
        /// </summary>
        public async Task<T?> PerformActionOnOpenConnectionUsingExecuteReaderAsync<T>(
            Func<IDataReader, Task<T?>> action,
            string query,
            object? parameters = null,
            int? commandTimeout = null,
            CommandType? commandType = CommandType.Text)
        {
            return await PerformActionOnOpenConnection(async connection =>
            {
                var reader = await connection.ExecuteReaderAsync(
                        query,
                        parameters,
                        commandTimeout: commandTimeout,
                        commandType: commandType);
                return await action.Invoke(reader);
            });
        }

        public async Task<T?> QueryFirstOrDefaultAsync<T>(
            string query,
            object? parameters = null,
            int? commandTimeout = null,
            CommandType? commandType = CommandType.Text)
        {
            return await PerformActionOnOpenConnection(async connection => await connection.QueryFirstOrDefaultAsync<T>(
                query,
                parameters,
                commandTimeout: commandTimeout, commandType: commandType));
        }

        public async Task<T?> QuerySingleOrDefaultAsync<T>(
            string query,
            object? parameters = null,
            int? commandTimeout = null,
            CommandType? commandType = CommandType.Text)
        {
            return await PerformActionOnOpenConnection(async connection => await connection.QuerySingleOrDefaultAsync<T>(
                query,
                parameters,
                commandTimeout: commandTimeout, commandType: commandType));
        }

        public async Task<int> ExecuteNonQuery(
            string sqlCommandText,
            object? parameters = default,
            int? commandTimeout = default,
            CommandType? commandType = CommandType.Text)
        {
            return await PerformActionOnOpenConnection(async connection => await connection.ExecuteAsync(
                sqlCommandText,
                parameters,
                commandTimeout: commandTimeout,
                commandType: commandType));
        }

        public async Task<T?> ExecuteScalar<T>(
            string sqlScalarQuery,
            object? parameters = default,
            int? commandTimeout = default,
            CommandType? commandType = CommandType.Text)
        {
            return await PerformActionOnOpenConnection(async connection => await connection.ExecuteScalarAsync<T>(
                sqlScalarQuery,
                parameters,
                commandTimeout: commandTimeout,
                commandType: commandType));
        }

        /// <summary>
        /// Runs the action on _connection. If the connection is already open it belongs to the
        /// caller and is left open; otherwise it is opened here and closed in the finally block,
        /// whether the action returns or throws.
        /// </summary>
        protected async Task<T?> PerformActionOnOpenConnection<T>(
            Func<IDbConnection, Task<T>> action)
        {
            if (_connection.State == ConnectionState.Open)
            {
                return await action(_connection);
            }

            try
            {
                if (_connection.State != ConnectionState.Open)
                {
                    _connection.Open();
                }

                return await action(_connection);
            }
            finally
            {
                // A failure while closing is logged and swallowed, so it cannot replace the
                // action's result or the exception the action threw.
                try
                {
                    _connection?.Close();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message);
                }
            }
        }

        /// <summary>
        /// Overload for actions with no result: wraps them so they return null and get the same
        /// open and close handling.
        /// </summary>
        protected async Task PerformActionOnOpenConnection(Func<IDbConnection, Task> action)
        {
            await PerformActionOnOpenConnection<object?>(async connection =>
            {
                await action(connection);
                return default;
            });
        }

        /// <summary>
        /// UseLegacyPagination = false makes SqlKata page with OFFSET/FETCH rather than ROW_NUMBER;
        /// the trace log lists each binding as key = value, joined by commas.
        /// </summary>
        protected SqlResult Compile(Query query)
        {
            var sqlResult = new ModifiedCompiler
            {
                UseLegacyPagination = false
            }.Compile(query);

            _logger.LogTrace(
                "Query: {query}, parameters ({parameters})",
                sqlResult.Sql,
                string.Join(", ", sqlResult.NamedBindings.Select(_ => $"{_.Key} = {_.Value}")));

            return sqlResult;
        }

        protected SqlResult CompileDeleteForAdminAuditing(Query query, string keyField, string initiatingUserId)
        {
            var compiler = new ModifiedCompiler
            {
                UseLegacyPagination = false
            };

            var sqlResult = compiler.CompileAdminAuditingDelete(query, keyField);
            sqlResult.NamedBindings.Add("initiatingUserId", initiatingUserId);

            _logger.LogTrace(
                "Query: {query}, parameters ({parameters})",
                sqlResult.Sql,
                string.Join(", ", sqlResult.NamedBindings.Select(_ => $"{_.Key} = {_.Value}")));

            return sqlResult;
        }

        protected virtual SqlResult CompileWithIssueVisibility(Query query, string userId)
        {
            var compiler = new ModifiedCompiler
            {
                UseLegacyPagination = false
            };

            var sqlResult = compiler.Compile(query);
            sqlResult.NamedBindings.Add("UserId", userId);

            _logger.LogTrace(
                "Query: {query}, parameters ({parameters})",
                sqlResult.Sql,
                string.Join(", ", sqlResult.NamedBindings.Select(_ => $"{_.Key} = {_.Value}")));

            return sqlResult;
        }
    }

#pragma warning disable S101 // Types should be named in PascalCase
    /// <summary>
    /// SQL Server compiler with three changes: no FROM clause when the query has no table, names
    /// starting with @ left unquoted, and a builder for audited deletes.
    /// </summary>
    internal class ModifiedCompiler : SqlServerCompiler
#pragma warning restore S101 // Types should be named in PascalCase
    {
        /// <summary>
        /// Returning null emits no FROM text, so a query can select expressions only.
        /// </summary>
        public override string? CompileFrom(SqlResult ctx)
        {
            if (!ctx.Query.HasComponent("from", EngineCode))
            {
                return null;
            }

            return base.CompileFrom(ctx);
        }

        public override string Wrap(string value)
        {
            if (value.StartsWith("@"))
            {
                return value;
            }

            return base.Wrap(value);
        }

        public SqlResult CompileAdminAuditingDelete(Query query, string keyField)
        {
            var tableName = string.Empty;
            var ctx = new SqlResult { Query = query };

            if (!ctx.Query.HasComponent("from", EngineCode))
            {
                throw new InvalidOperationException("No table set to delete");
            }

            if (ctx.Query.GetOneComponent("from", EngineCode) is FromClause fromClause)
            {
                // An alias equal to the table name is accepted and any other alias is rejected,
                // because the DELETE and OUTPUT lines use only the bare table name.
                if (!string.IsNullOrWhiteSpace(fromClause.Alias) && !fromClause.Alias.Equals(fromClause.Table))
                {
                    throw new InvalidOperationException("A table alias cannot be specified when performing a delete.");
                }

                tableName = ExtractTableNameFromTableClause(fromClause.Table);
            }

            // Reached when the FROM component is not a FromClause, or when the text before " as "
            // is blank, as in " AS x".
            if (string.IsNullOrWhiteSpace(tableName))
            {
                throw new InvalidOperationException("Invalid table expression");
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"DECLARE @rowKeysDeleted ctAdminAuditHistory_RowKeys;");
            sb.AppendLine($"DELETE FROM {Wrap(tableName)}");
            sb.AppendLine($"OUTPUT '{tableName}' AS ChangedTable, DELETED.{keyField} AS RowKey INTO @rowKeysDeleted");
            sb.AppendLine(CompileWheres(ctx));
            sb.AppendLine($"EXECUTE spAdminAuditHistory_SetInitiatingUserIdForDeletes @initiatingUserId, @rowKeysDeleted");

            ctx.RawSql = sb.ToString();

            return PrepareResult(ctx);
        }

        /// <summary>
        /// Case-insensitive cut at the first " as ": "Departments AS D" gives "Departments", and
        /// text without " as " comes back unchanged.
        /// </summary>
        private static string ExtractTableNameFromTableClause(string value)
        {
            if (!value.ToLowerInvariant().Contains(" as "))
            {
                return value;
            }

            var aliasPosition = value.ToLowerInvariant().IndexOf(" as ");
            return value.Substring(0, aliasPosition);
        }
    }
}
