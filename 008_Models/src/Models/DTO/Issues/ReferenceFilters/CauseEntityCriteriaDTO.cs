namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced cause (IID, name).</summary>
public class CauseEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
