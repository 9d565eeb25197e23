namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced subtype3 (IID, name).</summary>
public class SubType3EntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
