namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced substatus (IID, name).</summary>
public class SubStatusEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
