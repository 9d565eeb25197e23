/*
 * Holds the per-field conditions for user dashboard module queries, covering the owner, module,
 * side, display order, expanded state and display flags. It lives in the singular
 * UserDashboardModule namespace, so code using the view models needs a separate using directive.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.UserDashboardModule;

public class UserDashboardModuleFilter : AdvancedFilter<UserDashboardModuleFilter>
{
    public IntFilter Id { get; set; }
    public StringFilter UserID { get; set; }
    public IntFilter DashboardModuleID { get; set; }
    public IntFilter Side { get; set; }
    public IntFilter DisplayOrder { get; set; }
    public BooleanFilter Expanded { get; set; }
    public BooleanFilter ShouldDisplayDataTable { get; set; }
    public BooleanFilter ShouldDisplayChart { get; set; }
}
