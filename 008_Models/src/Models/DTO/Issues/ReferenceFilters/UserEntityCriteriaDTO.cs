namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced user (id, IID, name).</summary>
public class UserEntityCriteriaDTO : ReferencedEntityStringIdFilterDTO { }
