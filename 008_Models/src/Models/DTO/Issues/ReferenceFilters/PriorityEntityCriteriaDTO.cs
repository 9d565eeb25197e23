namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced priority (IID, name).</summary>
public class PriorityEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
