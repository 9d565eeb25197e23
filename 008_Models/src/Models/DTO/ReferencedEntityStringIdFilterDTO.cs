using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// Criteria on an entity referenced by a text id (users, locations).
/// </summary>
public class ReferencedEntityStringIdFilterDTO
{
    /// <summary>Gets or sets the criteria on the id.</summary>
    public StringCriteriaDTO Id { get; set; }

    /// <summary>Gets or sets the criteria on the IID.</summary>
    public IntCriteriaDTO Iid { get; set; }

    /// <summary>Gets or sets the criteria on the name.</summary>
    public StringCriteriaDTO Name { get; set; }
}
