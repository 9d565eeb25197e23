namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced configitem (IID, name).</summary>
public class ConfigItemEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
