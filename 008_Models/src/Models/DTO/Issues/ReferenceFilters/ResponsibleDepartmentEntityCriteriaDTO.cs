namespace Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

/// <summary>Criteria on the referenced responsibledepartment (IID, name).</summary>
public class ResponsibleDepartmentEntityCriteriaDTO : ReferenceEntityIntIdFilterDTO { }
