/*
 * Input for a new cause: a non-nullable Name and an optional DisplayOrder.
 */
namespace Obverel.Domain.Models.Causes;

public class CreateCause
{
    public string Name { get; set; }
    public double? DisplayOrder { get; set; }
}
