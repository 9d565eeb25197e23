namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced severity (IID, name).</summary>
public class SeverityEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
