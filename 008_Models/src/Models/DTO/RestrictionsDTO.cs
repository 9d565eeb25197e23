using System.Collections.Generic;

namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// The groups and organizations an item is shared with.
/// </summary>
public class RestrictionsDTO
{
    /// <summary>Gets or sets the groups the item is shared with.</summary>
    public IEnumerable<RestrictionDTO> Groups { get; set; }

    /// <summary>Gets or sets the organizations the item is shared with.</summary>
    public IEnumerable<RestrictionDTO> Organizations { get; set; }
}
