/*
 * Holds the editable solution fields that the update and view models share by inheritance.
 */
namespace Obverel.Domain.Models.Solutions;

public class SolutionBase
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public double? DisplayOrder { get; set; }
}
