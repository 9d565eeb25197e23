/*
 * Paged root filter for user dashboard module queries that combines its filter and sort option
 * types.
 */
using Obverel.Domain.Models.Filters;

#nullable enable

namespace Obverel.Domain.Models.UserDashboardModule
{
    public class UserDashboardModuleRootFilter : AdvancedRootFilter<UserDashboardModuleFilter, UserDashboardModuleSortOptions>
    {

    }
}
