/*
 * Carries the name and display order supplied when creating a substatus.
 */
namespace Obverel.Domain.Models.Substatuses;

public class CreateSubstatus
{
    public string? Name { get; set; }
    public double? DisplayOrder { get; set; }
}
