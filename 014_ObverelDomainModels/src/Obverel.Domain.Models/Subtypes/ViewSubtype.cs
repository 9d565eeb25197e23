/*
 * Presents a subtype with every field of the update model plus the creator and modifier names,
 * user keys and dates, all declared directly rather than inherited.
 */
namespace Obverel.Domain.Models.Subtypes;

public class ViewSubtype
{
    /// <summary>
    /// Read-only alias that always equals Id.
    /// </summary>
    public int Iid => Id;

    public int Id { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// ParentIid and Level are non-nullable, so they always hold a value and default to 0 and the
    /// enum's zero member.
    /// </summary>
    public int ParentIid { get; set; }
    public SubtypeLevel Level { get; set; }
    public double? DisplayOrder { get; set; }
    public string? Tooltip { get; set; }
    public bool? TooltipIsAgentOnly { get; set; }
    public bool? IsActive { get; set; }
    public string? CreatedBy { get; set; }
    public int? CreatedByUserIid { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public int? ModifiedByUserIid { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
