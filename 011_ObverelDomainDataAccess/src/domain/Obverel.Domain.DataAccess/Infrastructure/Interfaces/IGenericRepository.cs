/*
 * Declares a thin asynchronous wrapper for running SQL text or stored procedures. It covers
 * querying rows, executing non-queries that return an int, reading a scalar, fetching the first or
 * single row, and running a callback over an open data reader.
 */
using System.Data;

namespace Obverel.Domain.DataAccess.Infrastructure.Interfaces;

public interface IGenericRepository
{
    /// <summary>
    /// Every method defaults commandType to CommandType.Text, so CommandType.StoredProcedure must
    /// be passed to run a procedure by name; a null timeout is the default.
    /// </summary>
    Task<IEnumerable<T>> ExecuteQuery<T>(
        string query,
        object? parameters = null,
        int? commandTimeout = default,
        CommandType? commandType = CommandType.Text);

    Task<int> ExecuteNonQuery(string sqlCommandText,
        object? parameters = null,
        int? commandTimeout = default,
        CommandType? commandType = CommandType.Text);

    Task<T> ExecuteScalar<T>(
        string sqlScalarQuery,
        object? parameters = null,
        int? commandTimeout = default,
        CommandType? commandType = CommandType.Text);

    Task<T> QueryFirstOrDefaultAsync<T>(
        string query,
        object? parameters = null,
        int? commandTimeout = default,
        CommandType? commandType = CommandType.Text);

    Task<T> QuerySingleOrDefaultAsync<T>(
        string query,
        object? parameters = null,
        int? commandTimeout = default,
        CommandType? commandType = CommandType.Text);


    /// <summary>
    /// The callback takes the IDataReader and yields a Task&lt;T&gt;, which matches the method's
    /// own return type.
    /// </summary>
    Task<T> PerformActionOnOpenConnectionUsingExecuteReaderAsync<T>(Func<IDataReader, Task<T>> action,
        string query,
        object? parameters = null,
        int? commandTimeout = default,
        CommandType? commandType = CommandType.Text);
}
