/*
 * Holds the result shapes for schema queries: rows as arrays of objects, XML text, and a column's
 * name with its system type name.
 */
namespace Obverel.Domain.DataAccess.Models;

public class DynamicResults
{
    public object[][]? Results { get; set; }
}

public class XmlResults
{
    public string? Results { get; set; }
}

public class ColumnInfo
{
    public string? Name { get; set; }
    public string? SystemTypeName { get; set; }
}
