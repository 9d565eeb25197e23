namespace Obverel.Domain.Models;

/// <summary>Abstract base for all types of informational messages returned from service methods.</summary>
public abstract class Information
{
    /// <summary>Gets or sets the description.</summary>
    public string? Description { get; set; }
}
