/*
 * Pairs the project filter type with project sort options in the generic advanced root filter,
 * adding no members.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Projects;

public class AdvancedProjectRootFilter : AdvancedRootFilter<AdvancedProjectFilter, AdvancedProjectSortOptions>
{
}
