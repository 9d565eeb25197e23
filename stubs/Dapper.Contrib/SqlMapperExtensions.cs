// Stand-in for Dapper.Contrib (not served): the connection extensions Obverel calls, over Dapper.
using System.Data;
using System.Reflection;

namespace Dapper.Contrib.Extensions;

public static class SqlMapperExtensions
{
    /// <summary>
    /// Reads every row of the entity's table (its [Table] name, else the type name).
    /// </summary>
    public static Task<IEnumerable<T>> GetAllAsync<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null)
        where T : class
    {
        return connection.QueryAsync<T>($"SELECT * FROM {GetTableName(typeof(T))}", transaction: transaction, commandTimeout: commandTimeout);
    }

    internal static string GetTableName(Type type)
    {
        // Without [Table], Dapper.Contrib appends "s" (Order → Orders); this stub uses Order.
        var name = type.GetCustomAttribute<TableAttribute>(false)?.Name ?? type.Name;
        return string.Join(".", name.Split('.').Select(part => part.StartsWith('[') ? part : $"[{part}]"));
    }
}
