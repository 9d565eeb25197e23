/*
 * Input for a new class: a non-nullable Name and an optional DisplayOrder.
 */
namespace Obverel.Domain.Models.Classes;

public class CreateClass
{
    public string Name { get; set; }
    public double? DisplayOrder { get; set; }
}
