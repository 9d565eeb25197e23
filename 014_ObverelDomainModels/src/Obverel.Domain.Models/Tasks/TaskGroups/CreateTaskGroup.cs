/*
 * Carries a new task group's name, its non-nullable display and dependency order, and its active
 * flag.
 */
namespace Obverel.Domain.Models.Tasks.TaskGroups;

public class CreateTaskGroup
{
    public string? Name { get; set; }

    public double DisplayOrder { get; set; }

    public double DependencyOrder { get; set; }

    public bool IsActive { get; set; }
}
