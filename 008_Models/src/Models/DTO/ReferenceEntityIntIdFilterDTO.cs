using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// Criteria on an entity referenced by a number id.
/// </summary>
public class ReferenceEntityIntIdFilterDTO
{
    /// <summary>Gets or sets the criteria on the IID.</summary>
    public IntCriteriaDTO Iid { get; set; }

    /// <summary>Gets or sets the criteria on the name.</summary>
    public StringCriteriaDTO Name { get; set; }
}
