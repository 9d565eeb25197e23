/*
 * Declares schema introspection: a table's columns and primary keys, and running a SQL string to
 * get rows as object arrays or as one XML string.
 */
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.DataAccess.Repository;

public interface ISchemaRepository
{
    Task<IEnumerable<ColumnInfo>> GetColumnInfoForTable(string tableName);
    Task<object[][]> GetDynamicSelectResults(string testSql);
    Task<string> GetSelectResultsForXmlAuto(string testSql);
    Task<IEnumerable<string>> GetPrimaryKeysForTable(string tableName);
}
