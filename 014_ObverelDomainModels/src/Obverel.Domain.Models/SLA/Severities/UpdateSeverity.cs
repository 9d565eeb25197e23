/*
 * Carries the changes to an existing severity, which is identified by Id.
 */
namespace Obverel.Domain.Models.SLA.Severities;

public class UpdateSeverity
{
    /// <summary>
    /// Read-only alias that always returns Id, so Id is the value to set.
    /// </summary>
    public int Iid => Id;

    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public double? DisplayOrder { get; set; }
}
