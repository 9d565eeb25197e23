namespace Obverel.Domain.Models;

/// <summary>Class for validation error objects returned from service methods.</summary>
/// <seealso cref="Error"/>
public class ValidationError : Error
{
    /// <summary>Gets or sets the name of the property that failed validation.</summary>
    public string? PropertyName { get; set; }
}
