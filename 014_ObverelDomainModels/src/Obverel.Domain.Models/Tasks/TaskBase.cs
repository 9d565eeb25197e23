namespace Obverel.Domain.Models.Tasks;

/// <summary>
/// Holds the name, type and order fields that UpdateTask and ViewTask build on.
/// </summary>
public class TaskBase
{
    public string? Name { get; set; }
    public string? Type { get; set; }
    public double? DisplayOrder { get; set; }
}
