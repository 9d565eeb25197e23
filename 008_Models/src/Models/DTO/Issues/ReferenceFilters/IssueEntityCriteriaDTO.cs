namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced issue (IID, name).</summary>
public class IssueEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
