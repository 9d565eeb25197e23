namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced taskgroup (IID, name).</summary>
public class TaskGroupEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
