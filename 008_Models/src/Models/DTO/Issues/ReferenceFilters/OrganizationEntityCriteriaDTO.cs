namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced organization (IID, name).</summary>
public class OrganizationEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
