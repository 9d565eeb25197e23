namespace Obverel.Domain.Business.EntityImports.Importing.Exceptions;

/// <summary>
/// Exception thrown when parsing fails during import operations.
/// Includes detailed context about what failed and why.
/// </summary>
public class ImportParseException : Exception
{
    public ImportParseException(
        ImportParseErrorType errorType,
        string message,
        string? value,
        string? columnName,
        int? row,
        string? rawRecord)
        : base(message)
    {
        ErrorType = errorType;
        Value = value;
        ColumnName = columnName;
        Row = row;
        RawRecord = rawRecord;
    }

    /// <summary>
    /// Gets the type of parsing error that occurred.
    /// </summary>
    public ImportParseErrorType ErrorType { get; set; }

    /// <summary>
    /// Gets the value that failed to parse.
    /// </summary>
    public string? Value { get; }

    /// <summary>
    /// Gets the name of the column/field being parsed.
    /// </summary>
    public string? ColumnName { get; }

    /// <summary>
    /// Gets the row number where the error occurred.
    /// </summary>
    public int? Row { get; }

    /// <summary>
    /// Gets the raw record that failed to parse.
    /// </summary>
    public string? RawRecord { get; }
}
