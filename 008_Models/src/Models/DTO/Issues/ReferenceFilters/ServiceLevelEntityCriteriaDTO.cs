namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced servicelevel (IID, name).</summary>
public class ServiceLevelEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
