/*
 * Changes to one cause, found by Id; Name and DisplayOrder are nullable.
 */
namespace Obverel.Domain.Models.Causes;

public class UpdateCause
{
    /// <summary>
    /// Alias that always returns Id.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public string? Name { get; set; }
    public double? DisplayOrder { get; set; }
}
