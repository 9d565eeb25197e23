/*
 * Describes a table column by name, type, identity flag and maximum length, with equality over all
 * four.
 */
namespace Obverel.Domain.DataAccess.Models;

public class ColumnInfo
{
    public string ColumnName { get; set; }

    public string ColumnType { get; set; }

    public bool IsIdentity { get; set; }

    public int MaxLength { get; set; }

    public ColumnInfo(string name, string type, bool isIdentity, int maxLength) {
        ColumnName = name;
        ColumnType = type;
        IsIdentity = isIdentity;
        MaxLength = maxLength;
    }

    public ColumnInfo() { }

    /// <summary>
    /// True only when other is a ColumnInfo whose name, type, identity flag and length all match;
    /// null or any other type gives false.
    /// </summary>
    public override bool Equals(object other) {
        return other is ColumnInfo columnInfo && columnInfo.ColumnName == ColumnName && columnInfo.ColumnType == ColumnType && columnInfo.IsIdentity == IsIdentity && columnInfo.MaxLength == MaxLength;
    }
}
