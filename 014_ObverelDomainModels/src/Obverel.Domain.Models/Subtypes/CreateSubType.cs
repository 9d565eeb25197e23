/*
 * Carries a new subtype's name, parent key, SubtypeLevel and display order.
 */
namespace Obverel.Domain.Models.Subtypes;

public class CreateSubType
{
    public string? Name { get; set; }
    /// <summary>
    /// ParentIid is a non-nullable int, so it stays 0 when no value is supplied.
    /// </summary>
    public int ParentIid { get; set; }
    public SubtypeLevel Level { get; set; }
    public double? DisplayOrder { get; set; }
}
