namespace Obverel.Domain.Business.EntityImports.Exporting.Models;

public class ColumnDefinition
{
    /// <summary>The entity property name used to match against the data type (e.g., "Name").
    /// This identifies which hidden entity property this column maps to.</summary>
    public string PropertyName { get; set; }

    /// <summary>The display name shown in the Excel column header (e.g., "Request Type Name").
    /// Defaults to PropertyName if not specified.</summary>
    public string DisplayName { get; set; } = null!;

    public ColumnDefinition(string propertyName, string? displayName = null)
    {
        PropertyName = propertyName;
        // A null display name falls back to PropertyName, but an empty string is kept and gives an
        // empty header.
        DisplayName = displayName ?? propertyName;
    }
}
