/*
 * Reads SQL Server table metadata and runs caller-supplied SELECT text through Dapper on the
 * injected connection. Column details come from the system catalog views for the dbo schema, and
 * primary key columns come from INFORMATION_SCHEMA in key order. Arbitrary queries are returned
 * either as arrays of row values or as concatenated FOR XML AUTO text.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository;

public class SchemaRepository(IDbConnection connection, ILogger<SchemaRepository> logger) : DapperRepository(connection, logger), ISchemaRepository
{
    private string _sqlToQueryColumnInfo = @"
            SELECT 
                SC.name AS ColumnName, SC.is_identity AS IsIdentity, ST.name AS ColumnType, SC.max_length AS MaxLength
            FROM SYS.COLUMNS SC JOIN SYS.OBJECTS SO ON SC.object_id = SO.object_id
            JOIN SYS.schemas SCH ON SCH.schema_id = SO.schema_id
            JOIN SYS.types ST ON 
                ST.user_type_id = SC.user_type_id
                AND ST.system_type_id = SC.system_type_id
            WHERE 
                SCH.Name = @SchemaName
                AND SO.name  = @Tablename
                ";

    /// <summary>
    /// Matches on table name alone, not schema, and orders rows by each column's position within
    /// its key.
    /// </summary>
    private string _sqlToQueryPrimaryKey = @"
            SELECT 
                column_name
            FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS TC
            INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KU ON 
                TC.CONSTRAINT_TYPE = 'PRIMARY KEY' 
                AND TC.CONSTRAINT_NAME = KU.CONSTRAINT_NAME 
                AND KU.table_name=@TableName
            ORDER BY KU.ORDINAL_POSITION";

    public async Task<IEnumerable<ColumnInfo>> GetColumnInfoForTable(string tableName)
    {
        // The schema is fixed to dbo, so a table that exists only elsewhere yields an empty
        // sequence.
        return await _connection.QueryAsync<ColumnInfo>(_sqlToQueryColumnInfo, new { SchemaName = "dbo", Tablename =tableName});
    }

    public async Task<IEnumerable<string>> GetPrimaryKeysForTable(string tableName)
    {
        return await _connection.QueryAsync<string>(_sqlToQueryPrimaryKey, new { TableName = tableName });
    }

    public async Task<object?[][]> GetDynamicSelectResults(string sql)
    {
        var results = await _connection.QueryAsync(sql);
        var list = new List<object?[]>();

        foreach (var result in results)
        {
            var inner = new List<object?>();
            // Each Dapper dynamic row enumerates as name/value pairs in column order, and only the
            // values are kept.
            foreach (var item in result)
            {
                if(item.Value is string)
                {
                    // Single quotes are doubled, so O'Neil becomes O''Neil, the form used inside
                    // T-SQL string literals.
                    inner.Add(item.Value == null ? item.Value : item.Value.Replace("'","''"));
                }else if(item.Value != null && item.Value is bool){
                    // Booleans become 1 or 0. Null values fall through to the final branch
                    // unchanged.
                    inner.Add(item.Value == true ? 1 : 0);
                }else{
                    inner.Add(item.Value);
                }
            }
            list.Add(inner.ToArray());
        }

        return list.ToArray();
    }

    public async Task<string> GetSelectResultsForXmlAuto(string sql)
    {
        string xml = sql + " FOR XML AUTO";
        var results = await _connection.QueryAsync<string>(xml);
        // SQL Server can split FOR XML output across several rows, so the parts are joined before
        // a newline is placed between adjacent self-closing elements.
        return (string.Concat(results)?.Replace("/><","/>\n<")) ?? ""; 
    }
}
