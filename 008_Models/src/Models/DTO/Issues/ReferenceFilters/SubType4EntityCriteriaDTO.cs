namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced subtype4 (IID, name).</summary>
public class SubType4EntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
