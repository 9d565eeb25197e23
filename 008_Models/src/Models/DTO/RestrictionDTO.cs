namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// One group or organization an item is shared with.
/// </summary>
public class RestrictionDTO
{
    /// <summary>Gets or sets the IID of the group or organization.</summary>
    public int Iid { get; set; }
}
