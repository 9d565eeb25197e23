/*
 * An advanced filter over five project fields: open state, organization, member exclusivity,
 * member Iids and manager.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.Projects;

public class ProjectVisibilityFilter : AdvancedFilter<ProjectVisibilityFilter>
{
    public BooleanFilter IsOpen { get; set; }
    public IntFilter OrganizationIid { get; set; }
    public BooleanFilter IsExclusiveToProjectMembers { get; set; }
    /// <summary>
    /// Member Iids are covered by a single IntFilter, not a collection.
    /// </summary>
    public IntFilter ProjectMemberIids { get; set; }
    public IntFilter ManagerIid { get; set; }
}
