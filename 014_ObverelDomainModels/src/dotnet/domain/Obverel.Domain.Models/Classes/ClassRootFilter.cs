/*
 * Joins ClassFilter and ClassSortOptions in AdvancedRootFilter and adds no members.
 */
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Models.Classes;

public class ClassRootFilter : AdvancedRootFilter<ClassFilter, ClassSortOptions>
{
}
