namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced issuetemplate (IID, name).</summary>
public class IssueTemplateEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
