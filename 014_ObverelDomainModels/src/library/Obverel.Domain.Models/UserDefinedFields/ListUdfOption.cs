using System.Text.Json.Serialization;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields;

/// <summary>
/// Lets IssueListUdfOption's IsActive be written when serializing through a ListUdfOption
/// reference.
/// </summary>
[JsonDerivedType(typeof(IssueListUdfOption))]
public class ListUdfOption
{
    /// <summary>
    /// The unique identifier of the list item.
    /// </summary>
    public int Id { get; set; }
    
    /// <summary>
    /// The order in which the item will be displayed to users.
    /// </summary>
    public double DisplayOrder { get; set; }
    
    /// <summary>
    /// Basic information about the item including text values
    /// that will be presented to users.
    /// </summary>
    public string Value { get; set; } = default!;
}

public class IssueListUdfOption : ListUdfOption
{
    /// <summary>
    /// Indicates whether or not the item is available for user selection.
    /// </summary>
    public bool IsActive { get; set; }
}
