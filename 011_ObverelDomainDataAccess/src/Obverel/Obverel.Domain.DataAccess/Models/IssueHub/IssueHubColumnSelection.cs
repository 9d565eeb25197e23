namespace Obverel.Domain.DataAccess.Models.IssueHub;

/// <summary>
/// Defines a issue hub settings record.
/// </summary>
public class IssueHubColumnSelection
{
    /// <summary>
    /// Gets or sets the issue hub settings unique identifier
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the user-defined field unique integer identifier or the static column unique integer identifier.
    /// </summary>
    public int UdfOrColumnId { get; set; }

    /// <summary>
    /// Gets or sets the key identifier.
    /// </summary>
    public int UdfKeyId { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public String? Name { get; set; }
    
    /// <summary>
    /// Gets or sets the display name.
    /// </summary>
    public String? DisplayName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is a user-defined field.
    /// </summary>
    public Boolean IsUDF { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is a private user-defined field.
    /// </summary>
    public Boolean IsPrivateUDF { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the order
    /// </summary>
    public float Order { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is selected.
    /// </summary>
    public Boolean IsSelected { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is a required column on the issue hub search.
    /// </summary>
    public Boolean IsRequired { get; set; }
}
