/*
 * Carries the optional name, description and display order supplied when creating a severity.
 */
namespace Obverel.Domain.Models.SLA.Severities;

public class CreateSeverity
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public double? DisplayOrder { get; set; }
}
