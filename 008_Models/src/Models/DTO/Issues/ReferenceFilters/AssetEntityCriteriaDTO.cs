using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the collection of assets of an issue.</summary>
public class AssetEntityCriteriaDTO
{
    /// <summary>Gets or sets how the collection must match.</summary>
    public CollectionMatchTypeDTO Type { get; set; }

    /// <summary>Gets or sets the criteria on the asset IIDs.</summary>
    public IntCriteriaDTO Iid { get; set; }

    /// <summary>Gets or sets the criteria on the asset names.</summary>
    public StringCriteriaDTO Name { get; set; }
}
