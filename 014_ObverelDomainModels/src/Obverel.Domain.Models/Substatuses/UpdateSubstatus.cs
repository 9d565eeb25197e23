/*
 * Carries the changes to an existing substatus, identified by Id, which Iid mirrors read-only.
 */
namespace Obverel.Domain.Models.Substatuses;

public class UpdateSubstatus
{
    public int Iid => Id;

    public int Id { get; set; }
    public string? Name { get; set; }
    public double? DisplayOrder { get; set; }
}
