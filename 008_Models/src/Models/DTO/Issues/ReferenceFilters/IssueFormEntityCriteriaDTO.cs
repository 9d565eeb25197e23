namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced issueform (IID, name).</summary>
public class IssueFormEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
