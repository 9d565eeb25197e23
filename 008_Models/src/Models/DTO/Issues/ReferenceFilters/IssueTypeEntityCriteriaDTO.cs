namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced issuetype (IID, name).</summary>
public class IssueTypeEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
