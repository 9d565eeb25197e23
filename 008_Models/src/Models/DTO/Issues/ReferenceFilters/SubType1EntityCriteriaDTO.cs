namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced subtype1 (IID, name).</summary>
public class SubType1EntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
