namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced subtype2 (IID, name).</summary>
public class SubType2EntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
