/*
 * Carries the changes to an existing subtype, including the tooltip and active settings that the
 * create model does not accept.
 */
namespace Obverel.Domain.Models.Subtypes;

public class UpdateSubtype
{
    public int Iid => Id;

    public int Id { get; set; }
    public string? Name { get; set; }
    public int ParentIid { get; set; }
    public SubtypeLevel Level { get; set; }
    public double? DisplayOrder { get; set; }
    public string? Tooltip { get; set; }
    /// <summary>
    /// These flags are nullable, unlike ParentIid and Level, so they may arrive unset.
    /// </summary>
    public bool? TooltipIsAgentOnly { get; set; }
    public bool? IsActive { get; set; }
}
