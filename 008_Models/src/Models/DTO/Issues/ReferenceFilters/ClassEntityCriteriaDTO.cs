namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced class (IID, name).</summary>
public class ClassEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
