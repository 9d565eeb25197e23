namespace Obverel.Domain.Business.EntityImports.Exporting.Models;

public class ReferenceDataColumn
{
    /// <summary>The entity property name used to match against the data type (e.g., "RequestTypeId").
    /// This identifies which hidden entity property this column maps to.</summary>
    public string PropertyName { get; set; }

    /// <summary>The list of valid values to display in the dropdown.</summary>
    public IEnumerable<string> Values { get; set; }

    /// <summary>The display name shown in the Excel column header (e.g., "Request Type Name").
    /// Defaults to PropertyName if not specified.</summary>
    public string DisplayName { get; set; } = null!;

    public ReferenceDataColumn(string propertyName, IEnumerable<string> values, string? displayName = null)
    {
        PropertyName = propertyName;
        // The sequence is stored as given, so a lazy query runs again on each enumeration.
        Values = values;
        // A null display name falls back to PropertyName, but an empty string is kept as the
        // header.
        DisplayName = displayName ?? propertyName;
    }
}
