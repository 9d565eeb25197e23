namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced project (IID, name).</summary>
public class ProjectEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
