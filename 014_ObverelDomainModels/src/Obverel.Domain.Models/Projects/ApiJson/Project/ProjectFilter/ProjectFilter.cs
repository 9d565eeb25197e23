/*
 * Holds project field filters, combined with ProjectSortOptions through FilterBase. Its properties
 * and filter types match AdvancedProjectFilter one for one, covering the CreateProject fields plus
 * Id, Iid and the ViewProject audit fields. A filter left unset stays null.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Projects;

public class ProjectFilter : FilterBase<ProjectSortOptions>
{
    public IntFilter Iid { get; set; }
    public IntFilter Id { get; set; }
    public StringFilter Description { get; set; }
    public StringFilter Code { get; set; }
    public StringFilter Title { get; set; }
    /// <summary>
    /// Manager is filtered by Iid here, while CreateProject carries it as a
    /// ReferencedEntityStringId.
    /// </summary>
    public IntFilter ManagerIid { get; set; }
    public IntFilter OrganizationIid { get; set; }
    public IntFilter LocationIid { get; set; }
    public BooleanFilter IsOpen { get; set; }
    public DateFilter CloseDate { get; set; }
    public DateFilter OpenDate { get; set; }
    public DateFilter TargetDate { get; set; }
    public BooleanFilter IsExclusiveToProjectMembers { get; set; }
    public IntFilter CategoryIid { get; set; }
    public DateFilter RequiredByDate { get; set; }
    /// <summary>
    /// Hours, budgets and percent use FloatFilter, matching the float fields of CreateProject.
    /// </summary>
    public FloatFilter EstimatedHours { get; set; }
    public FloatFilter ActualHours { get; set; }
    public FloatFilter EstimatedBudget { get; set; }
    public FloatFilter ActualBudget { get; set; }
    public FloatFilter PercentCompleted { get; set; }
    public IntFilter SubstatusIid { get; set; }
    public StringFilter CreatedBy { get; set; }
    public DateFilter CreatedDate { get; set; }
    public StringFilter ModifiedBy { get; set; }
    public DateFilter ModifiedDate { get; set; }
    public IntFilter CreatedByUserIid { get; set; }
    public IntFilter ModifiedByUserIid { get; set; }
}
