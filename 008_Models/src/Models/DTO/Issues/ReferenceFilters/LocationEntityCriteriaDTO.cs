namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced location (id, IID, name).</summary>
public class LocationEntityCriteriaDTO : ReferencedEntityStringIdFilterDTO { }
